using System.Threading;
using Evlatia.DataLibrary.Data;

namespace Evlatia.DataLibrary
{
    public class BMPersonal
    {
        //Obtiene el id del empleado del usuario en sesión, o 0 si no hay sesión o no es empleado.
        public static uint ObtenerIdEmpleadoEnSesion()
        {
            // Without the null-conditional steps, a thread with no principal or identity would
            // throw here.
            string usuario = Thread.CurrentPrincipal?.Identity?.Name;
            return string.IsNullOrEmpty(usuario) ? 0 : DAPersonal.ObtenerIdPorUsuario(usuario);
        }
    }
}
