using Evlatia.DataLibrary.Data;
using Telnotra.Exceptions;

namespace Evlatia.DataLibrary.Comun
{
    /// <summary>
    /// Permisos del empleado en sesión
    /// </summary>
    public static class Privilegios
    {
        public const string PERMISO_ALMACEN_MOVER_EXISTENCIAS = "ALMACEN_MOVER_EXISTENCIAS";
        public const string PERMISO_ALMACEN_REVERTIR_EXISTENCIAS = "ALMACEN_REVERTIR_EXISTENCIAS";
        public const string PERMISO_ALMACEN_CANCELAR_EXISTENCIAS = "ALMACEN_CANCELAR_EXISTENCIAS";

        /// <summary>
        /// Lanza una excepción si el empleado en sesión no tiene el permiso
        /// </summary>
        /// <param name="permiso">Clave del permiso</param>
        public static void ValidarPermiso(string permiso)
        {
            if (!DAPersonal.TienePermiso(BMPersonal.ObtenerIdEmpleadoEnSesion(), permiso))
                throw new TelnotraException("El empleado en sesión no tiene el permiso " + permiso + ".");
        }
    }
}
