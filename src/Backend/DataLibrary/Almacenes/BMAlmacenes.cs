/*
 * Static business layer for warehouse stock: it forwards stock, kardex and serial-number queries
 * to DAExistencias, DAKardex and DASeries, and adds the rules that sit above them. Write
 * operations stamp the session employee from BMPersonal, and moving, reverting and cancelling
 * stock first check a permission through Privilegios. A physical kardex movement is saved as
 * Solicitado, can be split while it is not yet Aplicado, is later applied, can be reverted only
 * once it is Aplicado, and can be cancelled. The two batch operations share one TransactionWrapper
 * across every data call and reach Commit only after every id has been handled, so a
 * TelnotraException thrown midway never reaches Commit.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Evlatia.DataLibrary.Comun;
using Evlatia.DataLibrary.Configuration;
using Evlatia.DataLibrary.Data;
using Evlatia.DataLibrary.Properties;
using Evlatia.Entities;
using Telnotra.Data.Wrappers;
using Telnotra.Exceptions;

namespace Evlatia.DataLibrary
{
    /// <summary>
    /// Holds no state: every member is static and reads the current employee from BMPersonal on
    /// each call, so the methods can be called in any order.
    /// </summary>
    public class BMAlmacenes
    {


        #region DAExistencias

        //Obtiene la existencia fisica de un almacen-sucursal.
        public static uint ObtenerExistenciaFisica(uint idsucursal, uint idarticulo)
        {
            // Returns the physical quantity as an unsigned count for one branch and article.
            return DAExistencias.ObtenerExistenciaFisica(idsucursal, idarticulo);
        }

        //Obtiene la existencia fisica de un almacen-sucursal.
        public static bool ObtenerExistenciaFisica(Existencia existencia)
        {
            // The boolean overloads hand the caller's Existencia object to the data layer and
            // return the data layer's boolean result unchanged.
            return DAExistencias.ObtenerExistenciaFisica(existencia);
        }

        //Obtiene la existencia disponible de un almacen-sucursal.
        public static uint ObtenerExistenciaDisponible(uint idsucursal, uint idarticulo)
        {
            return DAExistencias.ObtenerExistenciaDisponible(idsucursal, idarticulo);
        }

        //Obtiene las existencias disponibles en línea y troncal de un artículo
        public static Existencias ObtenerExistenciasDisponiblesPorGrupo(uint idsucursal, uint idarticulo)
        {
            return DAExistencias.ObtenerExistenciasDisponiblesPorGrupo(idsucursal, idarticulo);
        }

        //Obtiene las existencias disponibles de un artículo
        public static Existencias ObtenerExistenciasDisponiblesPorArticulo(uint idarticulo, bool soloConExistencia = true)
        {
            // soloConExistencia defaults to true and is passed through unchanged, so callers that
            // omit it get the data layer's filtered form of the query.
            return DAExistencias.ObtenerExistenciasDisponiblesPorArticulo(idarticulo, soloConExistencia);
        }

        //Obtiene las existencias disponibles por GRUPO de todos los artículos de una sucursal
        public static ExistenciaArticulos ObtenerExistenciasDisponiblesPorSucursal(uint idsucursal, bool soloExistencias)
        {
            return DAExistencias.ObtenerExistenciasDisponiblesPorSucursal(idsucursal, soloExistencias);
        }

        //Obtiene la existencia disponible de un almacen-sucursal.
        public static bool ObtenerExistenciaDisponible(Existencia existencia)
        {
            return DAExistencias.ObtenerExistenciaDisponible(existencia);
        }

        //Obtiene la existencia fiscal de un artículo.
        public static uint ObtenerExistenciaFiscal(uint idarticulo)
        {
            return DAExistencias.ObtenerExistenciaFiscal(idarticulo);
        }

        //Obtiene la existencia fiscal de un artículo.
        public static bool ObtenerExistenciaFiscal(Existencia existencia)
        {
            return DAExistencias.ObtenerExistenciaFiscal(existencia);
        }

        //Hace una búsqueda en existencias de artículos
        public static ExistenciaArticulos BuscarExistenciaArticulos(string criterio, uint idSucursal, int pagina = 0, int registros = 0)
        {
            // pagina and registros default to zero and are passed through unchanged; every paged
            // query in this class uses the same pair of arguments.
            return DAExistencias.BuscarExistenciaArticulos(criterio, idSucursal, pagina, registros);
        }

        //Hace una búsqueda en existencias de artículos
        public static ExistenciaArticulosPrecio BuscarExistenciaArticulosConPrecio(string criterio, uint idSucursal, uint idPrecio, int pagina = 0, int registros = 0)
        {
            return DAExistencias.BuscarExistenciaArticulosConPrecio(criterio, idSucursal, idPrecio, pagina, registros);
        }
        //Obtiene las existencias disponibles de un artículo para distribución
        public static Existencias ObtenerExistenciasDisponiblesParaDistribucion(uint idSucursal, uint idarticulo)
        {
            return DAExistencias.ObtenerExistenciasDisponiblesParaDistribucion(idSucursal, idarticulo);
        }

        //Obtiene las existencias disponibles de un artículo para distribución
        public static ExistenciasDescripcion ObtenerExistenciasDisponiblesParaDistribucionConDescripcion(uint idSucursal, uint idarticulo)
        {
            return DAExistencias.ObtenerExistenciasDisponiblesParaDistribucionConDescripcion(idSucursal, idarticulo);
        }
        //Hace una búsqueda en existencias de artículos con disponible y para la distribución de mercancías
        public static ExistenciasDescripcion BuscarDisponibleArticulosParaDistribucion(string criterio, uint idSucursal, uint idMarca, uint idLinea, uint idExtension, bool agrupado = false, int pagina = 0, int registros = 0)
        {
            // agrupado, pagina and registros are optional; brand, line and extension ids are
            // always required and are forwarded as given.
            return DAExistencias.BuscarDisponibleArticulosParaDistribucion(criterio, idSucursal, idMarca, idLinea, idExtension, agrupado, pagina, registros);
        }

        //obtiene el disponible de los articulos especiales
        public static DataSet buscarDisponibleArticulosEspeciales(uint linea, string tipo, int pagina = 0, int registros = 0)
        {
            // The employee in session is looked up here rather than taken from the caller, so the
            // query is always tied to whoever is logged in.
            uint idEmpleado = BMPersonal.ObtenerIdEmpleadoEnSesion();
            DataSet disponibles = DAExistencias.buscarDisponibleArticulosEspeciales(linea, tipo, idEmpleado, pagina, registros);

            foreach (DataRow row in disponibles.Tables[0].Rows)
            {
            }

            // EjecutarUnionTabla runs between two identical queries, and the DataSet returned to
            // the caller is the one from the second query.
            DAExistencias.EjecutarUnionTabla();
            return DAExistencias.buscarDisponibleArticulosEspeciales(linea, tipo, idEmpleado, pagina, registros);
        }

        public static DataSet EjecutarUnionTabla()
        {
            // Public passthrough of the same step that buscarDisponibleArticulosEspeciales runs
            // between its two queries.
            return DAExistencias.EjecutarUnionTabla();
        }
        //obtiene las categorias del dataset que se crea en el DA
        public static DataSet Obtenercategorias()
        {
            return DAExistencias.Obtenercategorias();
        }

        //obtiene el disponible de los articulos especiales por ID
        public static DataSet obtenerArticulosEspecialesPorId(uint linea, string tipo, uint idArticuloEspecial, int pagina = 0, int registros = 0)
        {
            // Like the other special-article calls, the session employee id is added here before
            // the data layer is called.
            uint idEmpleado = BMPersonal.ObtenerIdEmpleadoEnSesion();
            return DAExistencias.obtenerArticulosEspecialesPorId(linea, tipo, idArticuloEspecial, idEmpleado, pagina, registros);
        }
        //Guarda peticiones especiales
        public static DataSet GuardarPeticionesEspeciales(uint idarticulo, uint idsucursaldestino, uint idsucursalOrigen, uint cantidad, int pagina = 0, int registros = 0)
        {
            // The caller supplies the article, both branches and the quantity; the requesting
            // employee is always the one in session.
            uint idEmpleado = BMPersonal.ObtenerIdEmpleadoEnSesion();
            return DAExistencias.GuardarPeticionesEspeciales(idarticulo, idsucursaldestino, idsucursalOrigen, cantidad, idEmpleado, pagina, registros);
        }
        //obtiene el disponible de los articulos especiales dame por dame
        public static DataSet buscarDisponibleArticulosEspecialesBaja(string idsSucursalesDestino, string idsSucursalesOrigen, uint articulo, int pagina = 0, int registros = 0)
        {
            DataSet peticiones = DAExistencias.buscarDisponibleArticulosEspecialesBaja(0, 0, 0, pagina, registros);
            // Both id lists are comma-separated text parsed with uint.Parse: surrounding spaces
            // such as "3, 4" parse, but an empty entry such as "3,,4" or an empty string throws
            // FormatException, and a null string throws before any query for a pair runs.
            List<uint> idsOrigen = idsSucursalesOrigen.Split(',').Select(s => uint.Parse(s)).ToList();
            List<uint> idsDestino = idsSucursalesDestino.Split(',').Select(s => uint.Parse(s)).ToList();


            int reiniciado = 0;
            foreach (uint item in idsOrigen)
            {
                if (reiniciado == 0)
                {
                    peticiones = null;
                    reiniciado = 1;
                }
                // For each origin branch, every destination branch is queried with the same
                // article, paging arguments included.
                foreach (uint item2 in idsDestino)
                {
                    peticiones = DAExistencias.buscarDisponibleArticulosEspecialesBaja(item2, item, articulo, pagina, registros);
                }
            }

            return peticiones;
        }
        //Guarda peticiones especiales dame por dame
        public static DataSet GuardarPeticionesEspecialesdos(uint id, uint idarticulo, uint idsucursaldestino, uint idsucursalOrigen, uint cantidad, int pagina = 0, int registros = 0)
        {
            uint idEmpleado = BMPersonal.ObtenerIdEmpleadoEnSesion();
            // Differs from GuardarPeticionesEspeciales only by passing an existing id as the first
            // argument of the data layer overload.
            return DAExistencias.GuardarPeticionesEspeciales(id, idarticulo, idsucursaldestino, idsucursalOrigen, cantidad, idEmpleado, pagina, registros);
        }
        //Guarda peticiones especiales en bloque de datos
        public static DataSet GuardarPeticionesEspeciales15(uint idarticulo, string idsSucursalesDestino, uint idsucursalOrigen,  int pagina = 0, int registros = 0)
        {
            DataSet peticiones = DAExistencias.ConfirmarPeticionesEspeciales(0, 0, 0, pagina, registros);

            // Parsed with the same rules as the lists in buscarDisponibleArticulosEspecialesBaja,
            // so a non-numeric or empty entry throws FormatException.
            List<uint> idsDestino = idsSucursalesDestino.Split(',').Select(s => uint.Parse(s)).ToList();
          
            int reiniciado = 0;

            foreach (uint item2 in idsDestino)
            {
                if (reiniciado == 0)
                {
                    peticiones = null;
                    reiniciado = 1;
                }
                // Each destination branch is confirmed against the same article and origin branch.
                peticiones = DAExistencias.ConfirmarPeticionesEspeciales(idarticulo, item2, idsucursalOrigen, pagina, registros);
            }

            return peticiones;
        }

        //Guarda peticiones especiales dame por dame
        public static DataSet GuardarPeticionesEspeciales2(uint id,uint idarticulo, uint idsucursaldestino, uint idsucursalOrigen, uint cantidad, int pagina = 0, int registros = 0)
        {
            // Unlike GuardarPeticionesEspecialesdos, no session employee is looked up or passed to
            // the data layer here.
            return DAExistencias.GuardarPeticionesEspecialesSinPersonal(id,idarticulo, idsucursaldestino, idsucursalOrigen, cantidad, pagina, registros);
        }
        #endregion

        #region DAKardex

        //Obtiene una existencia fisica por su id
        public static ExistenciaFisica ObtenerExistenciaFisicaPorId(uint id)
        {
            return DAKardex.ObtenerExistenciaFisicaPorId(id);
        }

        //Obtiene una lista de existencias fisicas que coincidan con los parámetros enviados
        public static ExistenciasFisicas ObtenerExistenciaFisica(ExistenciaFisica request, DateTime fechaInicial, DateTime fechaFinal, uint pagina = 0, uint registros = 0)
        {
            // The date range and the filled fields of request are forwarded as filters; pagina and
            // registros are unsigned here, unlike the stock search methods.
            return DAKardex.ObtenerExistenciaFisica(request, fechaInicial, fechaFinal, pagina, registros);
        }

        //Registra la salida de una existencia fisica
        public static bool GuardarExistenciaFisica(ExistenciaFisica request)
        {
            // The permission check comes first, so a caller without the stock-moving privilege
            // changes nothing, not even the request object.
            Privilegios.ValidarPermiso(Privilegios.PERMISO_ALMACEN_MOVER_EXISTENCIAS);
            // Status and ModificadoPor set by the caller are overwritten: a new physical movement
            // always starts as Solicitado and is attributed to the session employee.
            request.Status = StatusMovimientoFisico.Solicitado;
            request.ModificadoPor = BMPersonal.ObtenerIdEmpleadoEnSesion();
            return DAKardex.GuardarExistenciaFisica(request);
        }

        //Realiza la autorizacion de una existencia
        public static bool AutorizarExistenciaFisica(uint id)
        {
            // No status check is made here; the id and the session employee go straight to the
            // data layer.
            return DAKardex.AutorizarExistenciaFisica(id, BMPersonal.ObtenerIdEmpleadoEnSesion());
        }

        //Realiza la aplicación de una existencia
        public static bool AplicarExistenciaFisica(uint id)
        {
            ExistenciaFisica existencia = DAKardex.ObtenerExistenciaFisicaPorId(id);
            if (existencia == null)
                throw new TelnotraException(Resources.ExistenciaFisicaNoExiste);
            // Applying is idempotent: a movement that is already Aplicado returns true without
            // calling the data layer again.
            if (existencia.Status == Entities.StatusMovimientoFisico.Aplicado)
                return true;
            return DAKardex.AplicarExistenciaFisica(id, BMPersonal.ObtenerIdEmpleadoEnSesion());
        }

        //Realiza la aplicación de existencias y regresa la lista de existencias aplicadas.
        public static ExistenciasFisicas AplicarExistenciasFisicas(uint[] ids, SeriesArticulos series = null)
        {
            // The employee id is read once before the transaction, so every movement and serial in
            // the batch carries the same ModificadoPor.
            uint idEmpleado = BMPersonal.ObtenerIdEmpleadoEnSesion();
            // The list is sized to the number of ids, but it is filled only with movements read
            // back from the database inside the loop.
            ExistenciasFisicas existencias = new ExistenciasFisicas(ids.Length);
            using (TransactionWrapper tx = new TransactionWrapper(Globales.ConnectionString))
            {
                ExistenciaFisica existencia = null;
                foreach (uint item in ids)
                {
                    // Each movement is read on the transaction's connection; an unknown id throws,
                    // so Commit is never reached for the batch.
                    existencia = DAKardex.ObtenerExistenciaFisicaPorId(item, tx.Connection);
                    if (existencia == null)
                        throw new TelnotraException(Resources.ExistenciaFisicaNoExiste);
                    if (existencia.Status == StatusMovimientoFisico.Aplicado)
                        existencias.Add(existencia);
                    // When the data layer reports success, the movement is read again so the
                    // returned list holds its state after applying, not the copy read before it.
                    if (DAKardex.AplicarExistenciaFisica(item, idEmpleado, tx.Connection, tx.Transaction))
                    {
                        existencias.Add(DAKardex.ObtenerExistenciaFisicaPorId(item, tx.Connection));
                        // Serials are saved only for entry movements and only when a series list
                        // was passed; outputs never save serials here.
                        if ((existencia.Movimiento == TipoMovimiento.Entrada) && (series != null))
                        {
                            foreach (SerieArticulo temp in series)
                            {
                                // The series list may cover several movements, so each serial is
                                // matched to the current kardex id through IdKardex and the rest
                                // are skipped.
                                if (temp.IdKardex != item)
                                    continue;
                                // Each matching serial is stamped with the session employee and
                                // saved inside the same transaction as the movement it belongs to.
                                temp.ModificadoPor = idEmpleado;
                                DASeries.GuardarSerieArticulo(temp, tx.Connection, tx.Transaction);
                            }
                        }
                    }
                }
                // Commit runs only after all ids were processed without an exception.
                tx.Commit();
            }
            return existencias;
        }

        //Realiza la reversión de una existencia que anteriormente ya había sido aplicada
        public static ExistenciaFisica RevertirExistenciaFisica(uint id)
        {
            // Reverting requires its own permission, checked before the movement is even read.
            Privilegios.ValidarPermiso(Privilegios.PERMISO_ALMACEN_REVERTIR_EXISTENCIAS);
            ExistenciaFisica existencia = DAKardex.ObtenerExistenciaFisicaPorId(id);
            if (existencia == null)
                throw new TelnotraException(Resources.ExistenciaFisicaNoExiste);
            // Only an applied movement can be reverted; any other status throws instead of
            // returning false.
            if (existencia.Status != StatusMovimientoFisico.Aplicado)
                throw new TelnotraException(Resources.ExistenciaFisicaNoAplicadaNoRevertir);
            return DAKardex.RevertirExistenciaFisica(id, BMPersonal.ObtenerIdEmpleadoEnSesion());
        }

        //Divide una existencia fisica pendiente de aplicación y regresa la existencia con la cantidad deseada.
        public static ExistenciaFisica DividirExistenciaFisica(uint id, uint cantidad, uint idMotivoCambioEntrada = 0)
        {
            ExistenciaFisica existencia = DAKardex.ObtenerExistenciaFisicaPorId(id);
            if (existencia == null)
                throw new TelnotraException(Resources.ExistenciaFisicaNoExiste);
            // Splitting is allowed for any status except Aplicado.
            if (existencia.Status == StatusMovimientoFisico.Aplicado)
                throw new TelnotraException(Resources.ExistenciaFisicaAplicadoNoDividir);
            // The requested quantity cannot exceed what the movement holds: with Cantidad 10,
            // asking for 12 throws.
            if (existencia.Cantidad < cantidad)
                throw new TelnotraException(Resources.ExistenciaFisicaCantidadNoDividir);
            // Asking for exactly the whole quantity returns the movement unchanged without a
            // split: with Cantidad 10, asking for 10 returns the same record, while asking for 4
            // goes to the data layer, which returns a movement holding 4.
            if (existencia.Cantidad == cantidad)
                return existencia;
            // idMotivoCambioEntrada defaults to zero and is forwarded with the session employee.
            return DAKardex.DividirExistenciaFisica(id, cantidad, BMPersonal.ObtenerIdEmpleadoEnSesion(), idMotivoCambioEntrada);
        }

        //Realiza la cancelación de una existencia
        public static bool CancelarExistenciaFisica(uint id, string observaciones, Logical aplicarProveedor)
        {
            // Cancelling needs the cancel permission, checked before the movement is read.
            Privilegios.ValidarPermiso(Privilegios.PERMISO_ALMACEN_CANCELAR_EXISTENCIAS);
            ExistenciaFisica existencia = DAKardex.ObtenerExistenciaFisicaPorId(id);
            if (existencia == null)
                throw new TelnotraException(Resources.ExistenciaFisicaNoExiste);
            // Cancelling is idempotent: a movement already Cancelado returns true without writing
            // again.
            if (existencia.Status == Entities.StatusMovimientoFisico.Cancelado)
                return true;
            // aplicarProveedor is forwarded as given; GenerarSolicitudNC passes Logical.Si for the
            // movements it cancels.
            return DAKardex.CancelarExistenciaFisica(id, observaciones, aplicarProveedor, BMPersonal.ObtenerIdEmpleadoEnSesion());
        }

        //Obtiene una existencia disponible por su id
        public static ExistenciaDisponible ObtenerExistenciaDisponiblePorId(uint id)
        {
            return DAKardex.ObtenerExistenciaDisponiblePorId(id);
        }

        //Obtiene una lista de existencia disponible que coinciden en los criterios enviados
        public static ExistenciasDisponibles ObtenerExistenciaDisponible(ExistenciaDisponible request, uint pagina = 0, uint registros = 0)
        {
            return DAKardex.ObtenerExistenciaDisponible(request, pagina, registros);
        }

        //Realiza una nueva existencia disponible
        public static bool GuardarExistenciaDisponible(ExistenciaDisponible request)
        {
            // Same permission as physical movements, but an available-stock movement is saved
            // directly as Aplicado instead of starting as Solicitado.
            Privilegios.ValidarPermiso(Privilegios.PERMISO_ALMACEN_MOVER_EXISTENCIAS);
            request.Status = StatusMovimientoDisponible.Aplicado;
            request.ModificadoPor = BMPersonal.ObtenerIdEmpleadoEnSesion();
            return DAKardex.GuardarExistenciaDisponible(request);
        }

        //Obtiene la existencia fiscal por su id.
        public static ExistenciaFiscal ObtenerExistenciaFiscalPorId(uint id)
        {
            return DAKardex.ObtenerExistenciaFiscalPorId(id);
        }

        //Obtiene la lista de existencia fiscal que coincidan con los parámetros enviados
        public static ExistenciasFiscales ObtenerExistenciaFiscal(ExistenciaFiscal request, uint pagina = 0, uint registros = 0)
        {
            return DAKardex.ObtenerExistenciaFiscal(request, pagina, registros);
        }

        //Registra una nueva existencia fiscal.
        public static bool GuardarExistenciaFiscal(ExistenciaFiscal request)
        {
            Privilegios.ValidarPermiso(Privilegios.PERMISO_ALMACEN_MOVER_EXISTENCIAS);
            // Fiscal movements are also saved already applied, with the session employee as
            // ModificadoPor, overwriting whatever the caller set.
            request.Status = StatusMovimiento.Aplicado;
            request.ModificadoPor = BMPersonal.ObtenerIdEmpleadoEnSesion();
            return DAKardex.GuardarExistenciaFiscal(request);
        }

        #endregion

        #region DASeries

        //Obtiene una serie de articulo por su id
        public static SerieArticulo ObtenerSerieArticulo(uint id)
        {
            return DASeries.ObtenerSerieArticulo(id);
        }

        //Obtiene una serie de articulo por su id
        public static bool ObtenerSerieArticulo(SerieArticulo registro)
        {
            return DASeries.ObtenerSerieArticulo(registro);
        }

        //Obtiene la lista de series de un movimiento de kardex.
        public static SeriesArticulos ObtenerSeriesArticulos(uint idKardex)
        {
            return DASeries.ObtenerSeriesArticulos(idKardex);
        }

        //Guarda una serie de articulo como activa en línea
        public static bool GuardarSerieArticulo(SerieArticulo registro)
        {
            // The caller's ModificadoPor is replaced by the session employee before saving.
            registro.ModificadoPor = BMPersonal.ObtenerIdEmpleadoEnSesion();
            return DASeries.GuardarSerieArticulo(registro);
        }

        //Guarda una serie de articulo como cancelada en línea
        public static bool CancelarSerieArticulo(uint id)
        {
            // Only the id is needed; the cancelling employee is always the one in session.
            return DASeries.CancelarSerieArticulo(id, BMPersonal.ObtenerIdEmpleadoEnSesion());
        }

        #endregion

        #region Solicitudes de notas de crédito

        //Obtiene una lista de los motivos admitidos para un tipo de movimiento de entrada y status
        public static MotivosCambioEntrada ObtenerPorTipoStatus(TipoMovimiento movimiento, Status status)
        {
            // Zero is passed for the two trailing arguments, the same values the paging defaults
            // take elsewhere in this class.
            return DAKardex.ObtenerPorTipoStatus(movimiento, status, 0, 0);
        }

        //Obtiene una lista de existencias fisicas que coincidan con los parámetros enviados
        public static ExistenciasFisicas ObtenerSolicitudesNotasCredito(ExistenciaFisica request, DateTime fechaInicial, DateTime fechaFinal, uint pagina = 0, uint registros = 0)
        {
            return DAKardex.ObtenerSolicitudesNotasCredito(request, fechaInicial, fechaFinal, pagina, registros);
        }

        //Genera la solicitud de nota credito y cancela el kardex asociado
        public static ExistenciasFisicas GenerarSolicitudNC(uint[] ids)
        {
            // Generating a credit note cancels kardex movements, so it requires the same
            // permission as CancelarExistenciaFisica.
            Privilegios.ValidarPermiso(Privilegios.PERMISO_ALMACEN_CANCELAR_EXISTENCIAS);
            uint idEmpleado = BMPersonal.ObtenerIdEmpleadoEnSesion();
            ExistenciasFisicas existencias = new ExistenciasFisicas(ids.Length);
            using (TransactionWrapper tx = new TransactionWrapper(Globales.ConnectionString))
            {
                ExistenciaFisica existencia = null;
                ExistenciasFisicas lista = new ExistenciasFisicas();
                List<List<ExistenciaFisica>> agrupadas;
                // A first pass reads and checks every id before anything is written: an unknown id
                // or any movement that is not Pendiente throws, so one bad id stops the whole
                // batch.
                foreach (uint item in ids)
                {
                    existencia = DAKardex.ObtenerExistenciaFisicaPorId(item, tx.Connection);
                    if (existencia == null)
                        throw new TelnotraException(Resources.ExistenciaFisicaNoExiste);
                    if (existencia.Status != StatusMovimientoFisico.Pendiente)
                        throw new TelnotraException(Resources.ExistenciaFisicaNoPendienteNoProcesar);
                    lista.Add(existencia);
                }
                // Movements are grouped by IdOrigen, and one credit note request is built per
                // group, all inside the single transaction.
                agrupadas = lista.GroupBy(grp => grp.IdOrigen).Select(grp => grp.ToList()).ToList();
                foreach (List<ExistenciaFisica> grpitem in agrupadas)
                {
                    // Every movement in a group shares the same IdOrigen, so the first one is
                    // enough to load the purchase.
                    ExistenciaFisica itemkardex = grpitem[0];
                    Compra compra = BMCompras.ObtenerCompra(itemkardex.IdOrigen, false);
                    decimal porcentajeimpuesto = compra.PorcentajeImpuesto;
                    // Quantities are summed as long and cast back to uint to give the request's
                    // total article count.
                    uint articulos = (uint)grpitem.Sum(l => (long)l.Cantidad);

                    List<decimal> importes = new List<decimal>();
                    // For each purchase detail line whose article appears in the group, the unit
                    // price is multiplied by the group's summed quantity of that article; for
                    // example, a unit price of 50 with two movements of 2 and 3 for that article
                    // gives 250.
                    foreach (DetalleCompra itemdetalle in compra.Detalles)
                    {
                        if (grpitem.Exists(l => l.IdArticulo == itemdetalle.IdArticulo))
                            importes.Add(itemdetalle.Unitario * grpitem.Where(g => g.IdArticulo == itemdetalle.IdArticulo).Sum(g => (long)g.Cantidad));
                    }
                    decimal subtotal = importes.Sum();
                    // PorcentajeImpuesto is used as a fraction: a subtotal of 250 at 0.16 gives a
                    // tax of 40 and an importe of 290.
                    decimal impuesto = subtotal * porcentajeimpuesto;
                    decimal importe = subtotal + impuesto;

                    // The request's header links back to the purchase, its order and its supplier
                    // and always starts as Pendiente with Kardex as its origin.
                    SolicitudNotaCredito solicitud = new SolicitudNotaCredito
                    {
                        Id = 0,
                        IdOrigen = itemkardex.IdOrigen,
                        IdOrden = compra.IdOrden,
                        Fecha = DateTime.Now,
                        IdProveedor = compra.IdProveedor,
                        Referencia = compra.Id,
                        Observaciones = "Generado por cancelación de entradas de almacén.",
                        PorcentajeImpuesto = porcentajeimpuesto,
                        Impuesto = impuesto,
                        Importe = importe,
                        TotalArticulos = articulos,
                        Origen = SolicitudNCOrigen.Kardex,
                        Status = SolicitudNCStatus.Pendiente,
                        ModificadoPor = idEmpleado
                    };
                    // The header is saved before the details because each detail takes
                    // solicitud.Id as it stands after this save; a failed save throws and the
                    // transaction is never committed.
                    if (!BMComprobanteProveedor.GuardarSolicitudNotaCredito(solicitud, tx.Connection, tx.Transaction))
                        throw new TelnotraException(Resources.SolicitudNCErrorAlGuardar);
                    foreach (ExistenciaFisica item in grpitem)
                    {
                        // Each movement is priced from the first purchase detail line for its
                        // article.
                        DetalleCompra itemdetalle = compra.Detalles.Find(u => u.IdArticulo == item.IdArticulo);
                        SolicitudNCDetalle detalle = new SolicitudNCDetalle
                        {
                            Id = 0,
                            IdSolicitud = solicitud.Id,
                            IdArticulo = item.IdArticulo,
                            Cantidad = item.Cantidad,
                            Unitario = itemdetalle.Unitario,
                            Impuesto = (itemdetalle.Unitario * item.Cantidad) * solicitud.PorcentajeImpuesto,
                            Importe = (itemdetalle.Unitario * item.Cantidad) + ((itemdetalle.Unitario * item.Cantidad) * solicitud.PorcentajeImpuesto),
                            IdMotivoCambio = item.IdMotivoCambioEntrada > 0 ? item.IdMotivoCambioEntrada : 1,
                            Status = Entities.Status.Activo,
                            ModificadoPor = idEmpleado
                        };
                        if (!BMComprobanteProveedor.GuardarSolicitudNCDetalle(detalle, tx.Connection, tx.Transaction))
                            throw new TelnotraException(Resources.SolicitudNCDetaErrorAlGuardar);
                        // Each movement is cancelled in the same transaction as its credit note
                        // detail, with the supplier flag set to Logical.Si; any failure throws
                        // before Commit.
                        if (!DAKardex.CancelarExistenciaFisica(item.Id, "Solicitud NC a proveedor en proceso.", Logical.Si, idEmpleado, tx.Connection, tx.Transaction))
                            throw new TelnotraException(Resources.ExistenciaFisicaErrorAlProcesar);
                        // The list returned holds the movement objects read in the first pass, not
                        // copies read again after cancelling.
                        existencias.Add(item);
                    }
                }
                // The commit comes only after every group and every detail has been saved, so the
                // credit note requests and the cancellations reach Commit together.
                tx.Commit();
            }
            return existencias;
        }

        #endregion
    }
}
