using System.Data.Common;
using Evlatia.DataLibrary.Configuration;
using Telnotra.Data.Commands;

namespace Evlatia.DataLibrary.Data
{
    /// <summary>
    /// Personal de la empresa
    /// </summary>
    public class DAPersonal
    {
        /// <summary>
        /// Obtiene el identificador del empleado por su nombre de usuario
        /// </summary>
        /// <param name="usuario">Nombre de usuario</param>
        /// <param name="conexion">Conexión a la base de datos</param>
        /// <returns>El identificador, o 0 si no existe</returns>
        public static uint ObtenerIdPorUsuario(string usuario, DbConnection conexion = null)
        {
            Command command = CommandsHelper.GetCommand("Personal.ObtenerIdPorUsuario");
            command["P_Usuario"] = usuario;
            command["O_Id"] = 0;
            return command.GetUInt(Globales.ConnectionString, "O_Id", conexion);
        }

        /// <summary>
        /// Indica si el empleado tiene el permiso
        /// </summary>
        /// <param name="idPersonal">Identificador del empleado</param>
        /// <param name="permiso">Clave del permiso</param>
        /// <param name="conexion">Conexión a la base de datos</param>
        /// <returns></returns>
        public static bool TienePermiso(uint idPersonal, string permiso, DbConnection conexion = null)
        {
            Command command = CommandsHelper.GetCommand("Personal.TienePermiso");
            command["P_IdPersonal"] = idPersonal;
            command["P_Permiso"] = permiso;
            command["O_Permitido"] = 0;
            return command.GetUInt(Globales.ConnectionString, "O_Permitido", conexion) != 0;
        }
    }
}
