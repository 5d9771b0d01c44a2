using System.Data.Common;
using Telnotra.Data.Commands;
using Telnotra.Data;
using Telnotra.Entities;
using Telnotra.Data.Wrappers;
using Evlatia.Entities;
using Evlatia.DataLibrary.Configuration;

namespace Evlatia.DataLibrary.Data
{
    /// <summary>
    /// Registro de series de artículos
    /// </summary>
    public class DASeries
    {
        #region Serie de artículo
        /// <summary>
        /// Recupera el registro de la serie de artículo 
        /// </summary>
        /// <param name="id">Identificador</param>
        /// <param name="conexion"></param>
        /// <returns></returns>
        public static SerieArticulo ObtenerSerieArticulo(uint id, DbConnection conexion = null) 
        {
            // Builds the entity through GetEntity. The "as" cast yields null if the result is not
            // a SerieArticulo.
            Command command = CommandsHelper.GetCommand("SeriesArticulos.ObtenerPorId");
            command["P_Id"] = id;

            return command.GetEntity(Globales.ConnectionString, typeof(SerieArticulo), conexion) as SerieArticulo;
        }

        /// <summary>
        /// Actualiza la información del regitro de la serie de artículo
        /// </summary>
        /// <param name="registro">Objeto de la clase SerieArticulo</param>
        /// <param name="conexion"></param>
        /// <returns></returns>
        public static bool ObtenerSerieArticulo(SerieArticulo registro, DbConnection conexion = null) 
        {
            // This overload reuses the by-id query but fills the given object in place and returns
            // whether Execute succeeded. GuardarSerieArticulo calls it to reload a record after
            // saving.
            Command command = CommandsHelper.GetCommand("SeriesArticulos.ObtenerPorId");
            command["P_Id"] = registro.Id;

            return command.Execute(Globales.ConnectionString, registro, conexion);
        }

        /// <summary>
        /// Recupera la lista de series de artículos 
        /// </summary>
        /// <param name="idKardex">Identificador del kardex de artículo</param>
        /// <param name="conexion"></param>
        /// <returns></returns>
        public static SeriesArticulos ObtenerSeriesArticulos(uint idKardex, DbConnection conexion = null) 
        {
            Command command = CommandsHelper.GetCommand("SeriesArticulos.ObtenerPorKardex");
            command["P_IdKardex"] = idKardex;
            // Page and page size are fixed at 0, so callers cannot page this list.
            command["P_Pagina"] = 0;
            command["P_Registros"]= 0;

            return command.GetCollection(Globales.ConnectionString, typeof(SeriesArticulos), conexion) as SeriesArticulos;
        }

        /// <summary>
        /// Guarda o actualiza la información de la serie de artículo
        /// </summary>
        /// <param name="registro">Objeto de la clase SerieArticulo</param>
        /// <param name="conexion"></param>
        /// <param name="transaccion"></param>
        /// <returns></returns>
        public static bool GuardarSerieArticulo(SerieArticulo registro, DbConnection conexion = null, DbTransaction transaccion = null) 
        {
            Command command = CommandsHelper.GetCommand("SeriesArticulos.Guardar");
            command["P_Id"] = registro.Id;
            command["P_IdKardex"] = registro.IdKardex;
            command["P_Serie"] = registro.Serie;
            command["P_Usuario"] = registro.ModificadoPor;

            bool saved = false;

            using (TransactionWrapper wrapper = new TransactionWrapper(Globales.ConnectionString, conexion, transaccion))
            {
                // A non-zero P_Id is the saved id. A result of 0 leaves the object untouched and
                // returns false, but the wrapper is still committed.
                uint identity = command.GetUInt(wrapper, "P_Id");
                if (identity != 0)
                {
                    registro.Id = identity;
                    // The record is reloaded on the transaction's connection, so the caller's
                    // object reflects the stored row. The result is the reload's outcome, not only
                    // the save's.
                    saved = DASeries.ObtenerSerieArticulo(registro, wrapper.Connection);
                }
                wrapper.Commit();
            }
            return saved;
        }

        /// <summary>
        /// Cancela la serie de artículo
        /// </summary>
        /// <param name="id">Identificador de la serie de artículo</param>
        /// <param name="idUsuario">Identificador del usuario que cancela la serie de artículo</param>
        /// <param name="conexion"></param>
        /// <param name="transaccion"></param>
        /// <returns></returns>
        public static bool CancelarSerieArticulo(uint id, uint idUsuario, DbConnection conexion = null, DbTransaction transaccion = null) 
        {
            Command command = CommandsHelper.GetCommand("SeriesArticulos.Cancelar");
            command["P_Id"] = id;
            command["P_Usuario"] = idUsuario;

            // Execution, commit and the boolean result are handled by TryCommit with the given
            // connection and transaction.
            return command.TryCommit(Globales.ConnectionString, conexion, transaccion);
        }
        #endregion
    }
}
