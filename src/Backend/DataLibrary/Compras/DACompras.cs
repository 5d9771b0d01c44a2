using System.Data.Common;
using Evlatia.DataLibrary.Configuration;
using Evlatia.Entities;
using Telnotra.Data.Commands;

namespace Evlatia.DataLibrary.Data
{
    /// <summary>
    /// Compras a proveedores
    /// </summary>
    public class DACompras
    {
        /// <summary>
        /// Obtiene el encabezado de la compra por su ID
        /// </summary>
        /// <param name="id">Identificador</param>
        /// <param name="conexion">Conexión a la base de datos</param>
        /// <returns></returns>
        public static Compra ObtenerCompra(uint id, DbConnection conexion = null)
        {
            Command command = CommandsHelper.GetCommand("Compras.ObtenerPorId");
            command["P_Id"] = id;

            return command.GetEntity(Globales.ConnectionString, typeof(Compra), conexion) as Compra;
        }

        /// <summary>
        /// Obtiene los detalles de la compra
        /// </summary>
        /// <param name="idCompra">Identificador de la compra</param>
        /// <param name="conexion">Conexión a la base de datos</param>
        /// <returns></returns>
        public static DetallesCompra ObtenerDetallesCompra(uint idCompra, DbConnection conexion = null)
        {
            Command command = CommandsHelper.GetCommand("ComprasDetalle.ObtenerPorCompra");
            command["P_IdCompra"] = idCompra;

            return command.GetCollection(Globales.ConnectionString, typeof(DetallesCompra), conexion) as DetallesCompra;
        }
    }
}
