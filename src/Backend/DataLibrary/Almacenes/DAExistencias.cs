/*
 * Reads and updates warehouse stock quantities and special-request records through named database
 * commands. Each method fetches its command from CommandsHelper, fills parameters by name, and
 * runs it through a ConnectionWrapper built from Globales.ConnectionString and the optional caller
 * connection. Depending on the method, the result is a single unsigned quantity, an entity list
 * built from a data reader, or a DataSet. Single-quantity lookups come in pairs: one returns a
 * uint through GetUInt, the other fills an Existencia and returns false when the output value
 * comes back null. No state is kept between calls; every method builds its own command.
 */
#region Using

using System.Data;
using System.Data.Common;
using Evlatia.DataLibrary.Configuration;
using Evlatia.Entities;
using System;
using Telnotra.Data;
using Telnotra.Data.Commands;
using Telnotra.Data.Wrappers;

#endregion

namespace Evlatia.DataLibrary.Data
{
    /// <summary>
    /// Holds only static methods and no fields, so calls can be made from any caller without an
    /// instance or setup order.
    /// </summary>
    public class DAExistencias
    {
        /// <summary>
        /// Returns the physical quantity for one branch and article by reading the O_Cantidad
        /// parameter through GetUInt. Use the Existencia overload instead when a null result must
        /// be told apart from a real quantity.
        /// </summary>
        public static uint ObtenerExistenciaFisica(uint idsucursal, uint idarticulo, DbConnection conexion = null)
        {
            var comando = CommandsHelper.GetCommand("ExistenciasFisicas.Obtener");

            comando["P_IdSucursal"] = idsucursal;
            comando["P_IdArticulo"] = idarticulo;
            // Seeds the output parameter by name so it has a value before GetUInt reads
            // "O_Cantidad" back after execution.
            comando["O_Cantidad"] = 0;

            return comando.GetUInt(Globales.ConnectionString, "O_Cantidad", conexion);
        }

        /// <summary>
        /// Reads IdSucursal and IdArticulo from the given entity and writes Cantidad back only on
        /// success. On a false return, Cantidad keeps whatever value it had before the call.
        /// </summary>
        public static bool ObtenerExistenciaFisica(Existencia existencia, DbConnection conexion = null)
        {
            var comando = CommandsHelper.GetCommand("ExistenciasFisicas.Obtener");

            comando["P_IdSucursal"] = existencia.IdSucursal;
            comando["P_IdArticulo"] = existencia.IdArticulo;
            comando["O_Cantidad"] = 0;
            // Marks the parameter as output so the value produced by the command is copied back
            // into Value. Left as input, Value would still hold the seeded 0 and every call would
            // look like a zero stock.
            comando.Parameters["O_Cantidad"].Direction = ParameterDirection.Output;

            // The wrapper is disposed before the output is read; the value is already in the
            // parameter once ExecuteNonQuery returns, so the read below does not need the
            // connection.
            using (var connWrapper = new ConnectionWrapper(Globales.ConnectionString, conexion))
            {
                SqlHelper.ExecuteNonQuery(connWrapper, comando);
            }

            // Both null and DBNull.Value count as "no quantity", so the method returns false
            // instead of storing zero.
            if (comando.Parameters["O_Cantidad"].Value != null && comando.Parameters["O_Cantidad"].Value != DBNull.Value)
            {
                // Convert.ToUInt32 throws OverflowException for a negative result such as -3, and
                // it rounds a fractional decimal to the nearest even integer, so 2.5 is stored as
                // 2.
                existencia.Cantidad = Convert.ToUInt32(comando.Parameters["O_Cantidad"].Value);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Same pattern as the physical lookup but runs the available-stock command, so the two
        /// figures for one branch and article can differ.
        /// </summary>
        public static uint ObtenerExistenciaDisponible(uint idsucursal, uint idarticulo, DbConnection conexion = null)
        {
            var comando = CommandsHelper.GetCommand("ExistenciasDisp.Obtener");

            comando["P_IdSucursal"] = idsucursal;
            comando["P_IdArticulo"] = idarticulo;
            comando["O_Cantidad"] = 0;

            return comando.GetUInt(Globales.ConnectionString, "O_Cantidad", conexion);
        }

        /// <summary>
        /// Available-stock counterpart of the entity overload above; the null handling and the
        /// write-back of Cantidad are identical.
        /// </summary>
        public static bool ObtenerExistenciaDisponible(Existencia existencia, DbConnection conexion = null)
        {
            var comando = CommandsHelper.GetCommand("ExistenciasDisp.Obtener");

            comando["P_IdSucursal"] = existencia.IdSucursal;
            comando["P_IdArticulo"] = existencia.IdArticulo;
            comando["O_Cantidad"] = 0;
            comando.Parameters["O_Cantidad"].Direction = ParameterDirection.Output;

            using (var connWrapper = new ConnectionWrapper(Globales.ConnectionString, conexion))
            {
                SqlHelper.ExecuteNonQuery(connWrapper, comando);
            }

            if (comando.Parameters["O_Cantidad"].Value != null && comando.Parameters["O_Cantidad"].Value != DBNull.Value)
            {
                existencia.Cantidad = Convert.ToUInt32(comando.Parameters["O_Cantidad"].Value);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Both usings close when the method returns, so the Existencias constructor must read
        /// every row it needs before returning; the reader is unusable afterwards.
        /// </summary>
        public static Existencias ObtenerExistenciasDisponiblesPorGrupo(uint idsucursal, uint idarticulo, DbConnection conexion = null)
        {
            var comando = CommandsHelper.GetCommand("ExistenciasDisp.ObtenerPorGrupo");

            comando["P_IdSucursal"] = idsucursal;
            comando["P_IdArticulo"] = idarticulo;

            using (var connWrapper = new ConnectionWrapper(Globales.ConnectionString, conexion))
            using (var reader = SqlHelper.ExecuteReader(connWrapper, comando))
            {
                return new Existencias(reader);
            }
        }

        /// <summary>
        /// soloExistencias is passed unchanged as P_Existencias, and the command uses it to filter
        /// the branch's rows. Unlike the by-article lookup below, this flag has no default and must
        /// always be given.
        /// </summary>
        public static ExistenciaArticulos ObtenerExistenciasDisponiblesPorSucursal(uint idsucursal, bool soloExistencias, DbConnection conexion = null)
        {
            var comando = CommandsHelper.GetCommand("ExistenciasDisp.ObtenerPorSucursal");

            comando["P_IdSucursal"] = idsucursal;
            comando["P_Existencias"] = soloExistencias;

            using (var connWrapper = new ConnectionWrapper(Globales.ConnectionString, conexion))
            using (var reader = SqlHelper.ExecuteReader(connWrapper, comando))
            {
                return new ExistenciaArticulos(reader);
            }
        }

        /// <summary>
        /// Lists the available stock of one article across branches. soloConExistencia defaults to
        /// true, so callers that omit it get only the rows the command filters by that flag.
        /// </summary>
        public static Existencias ObtenerExistenciasDisponiblesPorArticulo(uint idarticulo, bool soloConExistencia = true, DbConnection conexion = null)
        {
            var comando = CommandsHelper.GetCommand("ExistenciasDisp.ObtenerPorArticulo");

            comando["P_IdArticulo"] = idarticulo;
            comando["P_Existencias"] = soloConExistencia;

            using (var connWrapper = new ConnectionWrapper(Globales.ConnectionString, conexion))
            using (var reader = SqlHelper.ExecuteReader(connWrapper, comando))
            {
                return new Existencias(reader);
            }
        }

        /// <summary>
        /// Runs the distribution variant for one branch and article and maps the rows into
        /// Existencias, with the same reader lifetime rule as the methods above.
        /// </summary>
        public static Existencias ObtenerExistenciasDisponiblesParaDistribucion(uint idSucursal, uint idarticulo, DbConnection conexion = null)
        {
            var comando = CommandsHelper.GetCommand("ExistenciasDisp.ObtenerParaDistribucion");

            comando["P_IdSucursal"] = idSucursal;
            comando["P_IdArticulo"] = idarticulo;

            using (var connWrapper = new ConnectionWrapper(Globales.ConnectionString, conexion))
            using (var reader = SqlHelper.ExecuteReader(connWrapper, comando))
            {
                return new Existencias(reader);
            }
        }

        /// <summary>
        /// Takes the same two keys as the plain distribution lookup but runs the "Desc" command and
        /// maps rows into ExistenciasDescripcion.
        /// </summary>
        public static ExistenciasDescripcion ObtenerExistenciasDisponiblesParaDistribucionConDescripcion(uint idSucursal, uint idarticulo, DbConnection conexion = null)
        {
            var comando = CommandsHelper.GetCommand("ExistenciasDisp.ObtenerParaDistribucionDesc");

            comando["P_IdSucursal"] = idSucursal;
            comando["P_IdArticulo"] = idarticulo;

            using (var connWrapper = new ConnectionWrapper(Globales.ConnectionString, conexion))
            using (var reader = SqlHelper.ExecuteReader(connWrapper, comando))
            {
                return new ExistenciasDescripcion(reader);
            }
        }

        /// <summary>
        /// Free-text search within one branch. pagina and registros both default to 0 and are
        /// passed unchanged; how they limit the rows is left to the command.
        /// </summary>
        public static ExistenciaArticulos BuscarExistenciaArticulos(string criterio, uint idSucursal, int pagina = 0, int registros = 0, DbConnection conexion = null)
        {
            var comando = CommandsHelper.GetCommand("ExistenciasDisp.BuscarPorArticulo");

            comando["P_Busqueda"] = criterio;
            comando["P_IdSucursal"] = idSucursal;
            comando["P_Pagina"] = pagina;
            comando["P_Registros"] = registros;

            using (var connWrapper = new ConnectionWrapper(Globales.ConnectionString, conexion))
            using (var reader = SqlHelper.ExecuteReader(connWrapper, comando))
            {
                return new ExistenciaArticulos(reader);
            }
        }

        /// <summary>
        /// Same search as above plus idPrecio, sent as P_IdPrecio, and the rows are mapped into
        /// ExistenciaArticulosPrecio.
        /// </summary>
        public static ExistenciaArticulosPrecio BuscarExistenciaArticulosConPrecio(string criterio, uint idSucursal, uint idPrecio, int pagina = 0, int registros = 0, DbConnection conexion = null)
        {
            var comando = CommandsHelper.GetCommand("ExistenciasDisp.BuscarPorArticuloConPrecio");

            comando["P_Busqueda"] = criterio;
            comando["P_IdSucursal"] = idSucursal;
            comando["P_IdPrecio"] = idPrecio;
            comando["P_Pagina"] = pagina;
            comando["P_Registros"] = registros;

            using (var connWrapper = new ConnectionWrapper(Globales.ConnectionString, conexion))
            using (var reader = SqlHelper.ExecuteReader(connWrapper, comando))
            {
                return new ExistenciaArticulosPrecio(reader);
            }
        }

        public static ExistenciasDescripcion BuscarDisponibleArticulosParaDistribucion(
           string criterio,
        uint idSucursal,
        uint idMarca,
        uint idLinea,
        uint idExtension,
        bool agrupado = false,
        int pagina = 0,
        int registros = 0,
        DbConnection conexion = null)
        {
            // agrupado only chooses which command runs. For example, true selects
            // "ExistenciasDisp.BuscarPorArticuloParaDistribucionAgrupado". Both commands receive
            // the same seven parameters, and both results go into ExistenciasDescripcion.
            var nombreConsulta = agrupado
                ? "ExistenciasDisp.BuscarPorArticuloParaDistribucionAgrupado"
                : "ExistenciasDisp.BuscarPorArticuloParaDistribucion";

            var comando = CommandsHelper.GetCommand(nombreConsulta);

            comando["P_Busqueda"] = criterio;
            comando["P_IdSucursal"] = idSucursal;
            comando["P_IdMarca"] = idMarca;
            comando["P_IdLinea"] = idLinea;
            comando["P_IdExtension"] = idExtension;
            comando["P_Pagina"] = pagina;
            comando["P_Registros"] = registros;

            using (var connWrapper = new ConnectionWrapper(Globales.ConnectionString, conexion))
            using (var reader = SqlHelper.ExecuteReader(connWrapper, comando))
            {
                return new ExistenciasDescripcion(reader);
            }
        }

        /// <summary>
        /// Returns a whole DataSet instead of an entity list. tipo goes to P_CveTipo and idpersonal
        /// goes to P_IdUsuario, so the caller's user id takes part in the query.
        /// </summary>
        public static DataSet buscarDisponibleArticulosEspeciales(uint linea, string tipo, uint idpersonal, int pagina = 0, int registros = 0, DbConnection conexion = null)
        {
            var comando = CommandsHelper.GetCommand("Reportes.AlmacenExistenciasDispPorSucursalEspeciales");

            comando["P_IdLinea"] = linea;
            comando["P_CveTipo"] = tipo;
            comando["P_IdUsuario"] = idpersonal;
            comando["P_Pagina"] = pagina;
            comando["P_Registros"] = registros;

            using (var connWrapper = new ConnectionWrapper(Globales.ConnectionString, conexion))
            {
                return SqlHelper.ExecuteDataset(connWrapper, comando);
            }
        }

        /// <summary>
        /// Runs the command with no parameters and returns its result sets as a DataSet.
        /// </summary>
        public static DataSet EjecutarUnionTabla(DbConnection conexion = null)
        {
            var comando = CommandsHelper.GetCommand("EjecutarUnionTabla");

            using (var connWrapper = new ConnectionWrapper(Globales.ConnectionString, conexion))
            {
                return SqlHelper.ExecuteDataset(connWrapper, comando);
            }
        }

        /// <summary>
        /// Parameterless lookup of the categories as a DataSet, sharing the same connection
        /// handling as the other DataSet methods.
        /// </summary>
        public static DataSet Obtenercategorias(DbConnection conexion = null)
        {
            var comando = CommandsHelper.GetCommand("Categorias.Obtener");

            using (var connWrapper = new ConnectionWrapper(Globales.ConnectionString, conexion))
            {
                return SqlHelper.ExecuteDataset(connWrapper, comando);
            }
        }

        public static DataSet obtenerArticulosEspecialesPorId(uint linea, string tipo, uint idArticuloEspecial, uint idpersonal, int pagina = 0, int registros = 0, DbConnection conexion = null)
        {

            // The article filter comes from idArticuloEspecial and is sent as P_IdArticulo.
            var comando = CommandsHelper.GetCommand("Reportes.AlmacenExistenciasDispPorSucursalArticuloEspeciales");

            comando["P_CveTipo"] = tipo;
            comando["P_IdArticulo"] = idArticuloEspecial;
            // The status code is fixed at "A" for every call; callers cannot choose another status
            // through this method.
            comando["P_CveStatus"] = "A";
            comando["P_IdUsuario"] = idpersonal;
            comando["P_Pagina"] = pagina;
            comando["P_Registros"] = registros;

            using (var connWrapper = new ConnectionWrapper(Globales.ConnectionString, conexion))
            {
                return SqlHelper.ExecuteDataset(connWrapper, comando);
            }
        }

        /// <summary>
        /// Always sends 0 as P_Id and the fixed status "N". The overload below runs the same
        /// command but passes the caller's id instead.
        /// </summary>
        public static DataSet GuardarPeticionesEspeciales(uint idarticulo, uint idsucursaldestino, uint idsucursalOrigen, uint cantidad, uint personal, int pagina = 0, int registros = 0, DbConnection conexion = null)
        {
            var comando = CommandsHelper.GetCommand("Reportes.GuardarPeticionesEspeciales");

            comando["P_Id"] = 0;
            comando["P_IdArticulo"] = idarticulo;
            comando["P_IdSucDestino"] = idsucursaldestino;
            comando["P_IdSucOrigen"] = idsucursalOrigen;
            comando["P_Cantidad"] = cantidad;
            comando["P_IdPersonal"] = personal;
            // Every request saved through this method carries status "N", whatever the caller
            // passes.
            comando["P_CveStatus"] = "N";
            comando["P_Pagina"] = pagina;
            comando["P_Registros"] = registros;

            using (var connWrapper = new ConnectionWrapper(Globales.ConnectionString, conexion))
            {
                return SqlHelper.ExecuteDataset(connWrapper, comando);
            }
        }

        /// <summary>
        /// Looks up requests for an article between a destination and an origin branch, with status
        /// fixed at "B". The other request commands in this class send "N" or "A" instead.
        /// </summary>
        public static DataSet buscarDisponibleArticulosEspecialesBaja(uint idSucursalDestino, uint idSucursalOrigen, uint articulo, int pagina = 0, int registros = 0, DbConnection conexion = null)
        {
            var comando = CommandsHelper.GetCommand("Reportes.buscarDisponibleArticulosEspecialesBaja");

            comando["P_IdSucDestino"] = idSucursalDestino;
            comando["P_IdSucOrigen"] = idSucursalOrigen;
            comando["P_IdArticulo"] = articulo;
            comando["P_CveStatus"] = "B";
            comando["P_Pagina"] = pagina;
            comando["P_Registros"] = registros;

            using (var connWrapper = new ConnectionWrapper(Globales.ConnectionString, conexion))
            {
                return SqlHelper.ExecuteDataset(connWrapper, comando);
            }
        }

        /// <summary>
        /// Same command and parameters as the overload above, except that P_Id takes the caller's
        /// id. Both overloads return the DataSet the command produces.
        /// </summary>
        public static DataSet GuardarPeticionesEspeciales(uint id, uint idarticulo, uint idsucursaldestino, uint idsucursalOrigen, uint cantidad, uint personal, int pagina = 0, int registros = 0, DbConnection conexion = null)
        {
            var comando = CommandsHelper.GetCommand("Reportes.GuardarPeticionesEspeciales");

            comando["P_Id"] = id;
            comando["P_IdArticulo"] = idarticulo;
            comando["P_IdSucDestino"] = idsucursaldestino;
            comando["P_IdSucOrigen"] = idsucursalOrigen;
            comando["P_Cantidad"] = cantidad;
            comando["P_IdPersonal"] = personal;
            comando["P_CveStatus"] = "N";
            comando["P_Pagina"] = pagina;
            comando["P_Registros"] = registros;

            using (var connWrapper = new ConnectionWrapper(Globales.ConnectionString, conexion))
            {
                return SqlHelper.ExecuteDataset(connWrapper, comando);
            }
        }

        public static DataSet ConfirmarPeticionesEspeciales(uint idarticulo, uint idsucursaldestino, uint idsucursalOrigen, int pagina = 0, int registros = 0, DbConnection conexion = null)
        {

            // Keyed by article, destination branch and origin branch, the same three keys the save
            // methods send, plus paging values passed unchanged.
            var comando = CommandsHelper.GetCommand("Peticiones.SelectConfirmarExistPeticionEsp");

            comando["P_IdArticulo"] = idarticulo;
            comando["P_IdSucDestino"] = idsucursaldestino;
            comando["P_IdSucOrigen"] = idsucursalOrigen;
            comando["P_Pagina"] = pagina;
            comando["P_Registros"] = registros;

            using (var connWrapper = new ConnectionWrapper(Globales.ConnectionString, conexion))
            {
                return SqlHelper.ExecuteDataset(connWrapper, comando);
            }
        }

        /// <summary>
        /// Runs the same save command as the two overloads above but never assigns P_IdPersonal.
        /// The status is still fixed at "N".
        /// </summary>
        public static DataSet GuardarPeticionesEspecialesSinPersonal(uint id, uint idarticulo, uint idsucursaldestino, uint idsucursalOrigen, uint cantidad, int pagina = 0, int registros = 0, DbConnection conexion = null)
        {


            var comando = CommandsHelper.GetCommand("Reportes.GuardarPeticionesEspeciales");

            comando["P_Id"] = id;
            comando["P_IdArticulo"] = idarticulo;
            comando["P_IdSucDestino"] = idsucursaldestino;
            comando["P_IdSucOrigen"] = idsucursalOrigen;
            comando["P_Cantidad"] = cantidad;
            comando["P_CveStatus"] = "N";
            comando["P_Pagina"] = pagina;
            comando["P_Registros"] = registros;

            using (var connWrapper = new ConnectionWrapper(Globales.ConnectionString, conexion))
            {
                return SqlHelper.ExecuteDataset(connWrapper, comando);
            }
        }

        /// <summary>
        /// Returns the fiscal quantity, which is keyed by article only; no branch parameter is
        /// sent.
        /// </summary>
        public static uint ObtenerExistenciaFiscal(uint idarticulo, DbConnection conexion = null)
        {
            var comando = CommandsHelper.GetCommand("ExistenciasFiscales.Obtener");

            comando["P_IdArticulo"] = idarticulo;
            comando["O_Cantidad"] = 0;

            return comando.GetUInt(Globales.ConnectionString, "O_Cantidad", conexion);
        }

        /// <summary>
        /// Entity overload of the fiscal lookup. Only IdArticulo is read from the entity, so its
        /// IdSucursal has no effect on the result.
        /// </summary>
        public static bool ObtenerExistenciaFiscal(Existencia existencia, DbConnection conexion = null)
        {
            var comando = CommandsHelper.GetCommand("ExistenciasFiscales.Obtener");

            comando["P_IdArticulo"] = existencia.IdArticulo;
            comando["O_Cantidad"] = 0;
            // Marked as output for the same reason as in the other entity overloads: without it
            // the seeded 0 would be read back.
            comando.Parameters["O_Cantidad"].Direction = ParameterDirection.Output;

            using (var connWrapper = new ConnectionWrapper(Globales.ConnectionString, conexion))
            {
                SqlHelper.ExecuteNonQuery(connWrapper, comando);
            }

            // Null and DBNull both return false and leave Cantidad untouched, matching the
            // physical and available overloads.
            if (comando.Parameters["O_Cantidad"].Value != null && comando.Parameters["O_Cantidad"].Value != DBNull.Value)
            {
                // The same conversion rules apply as in the physical overload: a negative value
                // throws OverflowException, and a fractional decimal is rounded to the nearest
                // even integer.
                existencia.Cantidad = Convert.ToUInt32(comando.Parameters["O_Cantidad"].Value);

                return true;
            }
            else
            {
                return false;
            }

        }


    }

}
