/*
 * Prepares the database shared by every test. The static constructor runs on first use of
 * BaseDatos, which each test class triggers by calling Sesion in its constructor; it points
 * Globales at EVLATIA_DB and seeds two employees, giving the three warehouse permissions only to
 * Usuario. Sesion sets the thread principal, and BMPersonal reads the employee in session from it.
 * Parallel runs are turned off for the assembly because the tests share this database and that
 * principal.
 */
using System;
using System.Security.Principal;
using System.Threading;
using Evlatia.DataLibrary.Configuration;
using MySqlConnector;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Evlatia.DataLibrary.Tests
{
    // La base de datos que inició scripts/db.sh (EVLATIA_DB), con el empleado de las pruebas y sus permisos.
    public static class BaseDatos
    {
        public const string Usuario = "almacenista";
        public const string SinPermisos = "visitante";

        static BaseDatos()
        {
            // Throwing inside a static constructor makes the type initializer fail, so every later
            // use of BaseDatos throws TypeInitializationException.
            Globales.ConnectionString = Environment.GetEnvironmentVariable("EVLATIA_DB")
                ?? throw new InvalidOperationException("EVLATIA_DB no está definida: use scripts/test.sh");
            // INSERT IGNORE lets the seeding run again on an already seeded database; SinPermisos
            // gets no PersonalPermisos rows, so Privilegios.ValidarPermiso throws for it.
            Ejecutar("INSERT IGNORE INTO Personal (Usuario, Nombre) VALUES ('" + Usuario + "', 'Pruebas'), ('" + SinPermisos + "', 'Sin permisos');"
                + "INSERT IGNORE INTO PersonalPermisos SELECT Id, 'ALMACEN_MOVER_EXISTENCIAS' FROM Personal WHERE Usuario = '" + Usuario + "'"
                + " UNION SELECT Id, 'ALMACEN_REVERTIR_EXISTENCIAS' FROM Personal WHERE Usuario = '" + Usuario + "'"
                + " UNION SELECT Id, 'ALMACEN_CANCELAR_EXISTENCIAS' FROM Personal WHERE Usuario = '" + Usuario + "'");
        }

        // Corre las pruebas bajo el usuario dado, como lo hace el servicio que hospeda la librería.
        public static void Sesion(string usuario = Usuario)
        {
            // Only the identity name is read, through BMPersonal.ObtenerIdEmpleadoEnSesion; the
            // null roles give a principal with no roles.
            Thread.CurrentPrincipal = new GenericPrincipal(new GenericIdentity(usuario), null);
        }

        public static void Ejecutar(string sql)
        {
            Escalar(sql);
        }

        public static object Escalar(string sql)
        {
            using (MySqlConnection conexion = new MySqlConnection(Globales.ConnectionString))
            {
                conexion.Open();
                // Opens a new connection for each call; ExecuteScalar gives the first column of
                // the first row, or null when the SQL returns no rows.
                return new MySqlCommand(sql, conexion).ExecuteScalar();
            }
        }
    }
}
