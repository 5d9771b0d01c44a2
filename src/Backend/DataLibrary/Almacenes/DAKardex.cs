/*
 * Provides static data access for three kinds of stock movement record (physical, available and
 * fiscal), plus entry-change reasons and credit-note requests. Each method fetches a named command
 * from CommandsHelper, fills its P_ parameters from the arguments and passes
 * Globales.ConnectionString with the caller's optional connection or transaction to a wrapper.
 * Reads use a ConnectionWrapper and build an entity or collection from a DbDataReader. Writes use
 * a TransactionWrapper: they read back P_Id, run any follow-up command or re-read on the same
 * wrapper, and then commit. The revert and split methods call ObtenerExistenciaFisicaPorId on the
 * wrapper's connection before committing, so the caller gets the record the command reported.
 */
using System;
using System.Data.Common;
using Evlatia.Entities;
using Telnotra.Data;
using Telnotra.Data.Commands;
using Telnotra.Data.Wrappers;
using Telnotra.Entities;
using Evlatia.DataLibrary.Configuration;

namespace Evlatia.DataLibrary.Data
{
    /// <summary>
    /// Kardex de la empresa
    /// </summary>
    public class DAKardex
    {
        #region Existencias físicas
        /// <summary>
        /// Obtiene la información de la existencia física por el ID
        /// </summary>
        /// <param name="id">Identificador</param>
        /// <param name="conexion"></param>
        /// <returns></returns>
        public static ExistenciaFisica ObtenerExistenciaFisicaPorId(uint id, DbConnection conexion = null)
        {
            // The single P_Id parameter is the whole filter for this lookup.
            Command command = CommandsHelper.GetCommand("ExistenciasFisicasKardex.ObtenerPorId");
            command["P_Id"] = id;

            // Only the first row is used. Returning from inside the using blocks disposes the
            // reader and the wrapper, so the entity must be built from the reader before the
            // method exits.
            using (ConnectionWrapper wrapper = new ConnectionWrapper(Globales.ConnectionString, conexion))
            using (DbDataReader reader = SqlHelper.ExecuteReader(wrapper, command))
                if (reader.Read())
                    return new ExistenciaFisica(reader);

            // Reached only when the reader has no row for the id, so callers must handle null.
            return null;
        }

        /// <summary>
        /// Obtiene la existencia física
        /// </summary>
        /// <param name="request">Filtro de existencia física</param>
        /// <param name="fechaInicial">Fecha inicial</param>
        /// <param name="fechaFinal">Fecha Final</param>
        /// <param name="pagina">Página de resultados</param>
        /// <param name="registros">Registros por página</param>
        /// <param name="conexion">Conexión a la base de datos</param>
        /// <returns></returns>
        public static ExistenciasFisicas ObtenerExistenciaFisica(ExistenciaFisica request, DateTime fechaInicial, DateTime fechaFinal, uint pagina = 0, uint registros = 0, DbConnection conexion = null)
        {
            // This instance is created up front and is always the object returned, so the caller
            // never gets null, whatever Extract adds to it.
            ExistenciasFisicas collection = new ExistenciasFisicas();

            Command command = CommandsHelper.GetCommand("ExistenciasFisicasKardex.Obtener");
            // Enum filters are sent as the code strings their helpers produce. Unlike the save
            // method, IdOrigen and IdReferencia are passed as they are, so a 0 is sent as 0 and
            // not as DBNull.
            command["P_CveOrigen"] = TipoOrigenFisicoHelper.ToString(request.Origen);
            command["P_IdOrigen"] = request.IdOrigen;
            command["P_CveTipo"] = TipoMovimientoHelper.ToString(request.Movimiento);
            command["P_CveMotivo"] = MotivoFisicoHelper.ToString(request.Motivo);
            command["P_IdArticulo"] = request.IdArticulo;
            command["P_IdSucursal"] = request.IdSucursal;
            command["P_IdSucursalRef"] = request.IdReferencia;
            // Both date bounds are required arguments and are always sent.
            command["P_FechaInicial"] = fechaInicial;
            command["P_FechaFinal"] = fechaFinal;
            command["P_CveStatus"] = StatusMovimientoFisicoHelper.ToString(request.Status);
            // Paging values default to 0 and are passed unchanged; the command alone decides what
            // 0 means.
            command["P_Pagina"] = pagina;
            command["P_Registros"] = registros;

            using (ConnectionWrapper wrapper = new ConnectionWrapper(Globales.ConnectionString, conexion))
            using (DbDataReader reader = SqlHelper.ExecuteReader(wrapper, command))
                collection.Extract(reader);

            return collection;
        }

        /// <summary>
        /// Guarda la existencia física
        /// </summary>
        /// <param name="request">Existencia física</param>
        /// <param name="conexion"></param>
        /// <param name="transaccion"></param>
        /// <returns></returns>
        public static bool GuardarExistenciaFisica(ExistenciaFisica request, DbConnection conexion = null, DbTransaction transaccion = null)
        {
            // P_Id carries request.Id into the command and is later read back as the stored
            // identity.
            Command command = CommandsHelper.GetCommand("ExistenciasFisicasKardex.Guardar");
            command["P_Id"] = request.Id;
            command["P_CveOrigen"] = TipoOrigenFisicoHelper.ToString(request.Origen);
            // An IdOrigen of 0 means no origin and is sent as DBNull; 15 is sent as 15. The cast
            // to object gives both branches of the conditional a common type.
            command["P_IdOrigen"] = request.IdOrigen > 0 ? (object)request.IdOrigen : DBNull.Value;
            command["P_CveTipo"] = TipoMovimientoHelper.ToString(request.Movimiento);
            command["P_CveMotivo"] = MotivoFisicoHelper.ToString(request.Motivo);
            command["P_IdArticulo"] = request.IdArticulo;
            command["P_Cantidad"] = request.Cantidad;
            command["P_IdSucursal"] = request.IdSucursal;
            // IdReferencia follows the same rule: 0 becomes DBNull and any other value is sent
            // boxed.
            command["P_IdSucursalRef"] = request.IdReferencia > 0 ? (object)request.IdReferencia : DBNull.Value;
            command["P_CveStatus"] = StatusMovimientoFisicoHelper.ToString(request.Status);
            // ModificadoPor is also used as P_Usuario by the observations command below, so both
            // writes record the same user.
            command["P_Usuario"] = request.ModificadoPor;

            // Stays false unless the command reports a nonzero identity.
            bool saved = false;
            using (TransactionWrapper wrapper = new TransactionWrapper(Globales.ConnectionString, conexion, transaccion))
            {
                // GetUInt runs the command through the wrapper and returns P_Id as a uint. A
                // result of 0 is taken to mean that nothing was saved.
                uint identity = command.GetUInt(wrapper, "P_Id");
                if (identity != 0)
                {
                    // The caller's object is updated in place, so a new record sent with Id 0
                    // comes back carrying the identity the command produced.
                    request.Id = identity;
                    // Observations go through a second command only when they are non-blank; null,
                    // empty or whitespace-only text skips it.
                    if(!string.IsNullOrWhiteSpace(request.Observaciones))
                    {
                        // This command runs on the same wrapper as the save, so both are committed
                        // together by the single Commit call below.
                        Command observaciones = CommandsHelper.GetCommand("ExistenciasFisicasKardex.GuardarObservaciones");
                        observaciones["P_Id"] = identity;
                        observaciones["P_Observaciones"] = request.Observaciones;
                        observaciones["P_Usuario"] = request.ModificadoPor;
                         // The affected-row count of this command is ignored; the result depends
                         // only on the identity.
                         SqlHelper.ExecuteNonQuery(wrapper, observaciones);
                    }
                    saved=true;
                }
                    
                // Commit runs whether or not an identity came back. An exception earlier in the
                // block skips it.
                wrapper.Commit();
            }

            return saved;
        }

        /// <summary>
        /// Autoriza la existencia para
        /// </summary>
        /// <param name="id">Identificador</param>
        /// <param name="idusuario">Identificador del usuario que autoriza la existencia física</param>
        /// <param name="conexion"></param>
        /// <param name="transaccion"></param>
        public static bool AutorizarExistenciaFisica(uint id, uint idusuario, DbConnection conexion = null, DbTransaction transaccion = null)
        {
            // Autorizar and Aplicar each take only the record id and the acting user's id.
            Command command = CommandsHelper.GetCommand("ExistenciasFisicasKardex.Autorizar");
            command["P_Id"] = id;
            command["P_Usuario"] = idusuario;

            bool execute = false;
            using (TransactionWrapper wrapper = new TransactionWrapper(Globales.ConnectionString, conexion, transaccion))
            {                
                // Success is judged by affected rows: one or more gives true and zero gives false.
                // Commit runs in both cases.
                execute = SqlHelper.ExecuteNonQuery(wrapper, command) > 0;
                wrapper.Commit();
            }
            return execute;
        }

        /// <summary>
        /// Aplica la existencia para
        /// </summary>
        /// <param name="id">Identificador</param>
        /// <param name="idusuario">Identificador del usuario que aplica la existencia física</param>
        /// <param name="conexion"></param>
        /// <param name="transaccion"></param>
        public static bool AplicarExistenciaFisica(uint id, uint idusuario, DbConnection conexion = null, DbTransaction transaccion = null)
        {
            // Unlike authorization, this method reads its result from an output parameter and not
            // from the value ExecuteNonQuery returns.
            Command command = CommandsHelper.GetCommand("ExistenciasFisicasKardex.Aplicar");
            command["P_Id"] = id;
            command["P_Usuario"] = idusuario;
            // P_RowCount is seeded with 0, so if the command leaves it unchanged the method
            // returns false.
            command["P_RowCount"] = 0;

            bool execute = false;
            using (TransactionWrapper wrapper = new TransactionWrapper(Globales.ConnectionString, conexion, transaccion))
            {
                // Any nonzero P_RowCount is treated as success. For example, 1 gives true and 0
                // gives false.
                execute = command.GetUInt(wrapper, "P_RowCount") != 0;
                wrapper.Commit();
            }
            return execute;
        }

        /// <summary>
        /// Revertir el movimiento de la existencia física
        /// </summary>
        /// <param name="id">Identificados de la existencia física</param>
        /// <param name="idusuario">Identificador del usuario</param>
        /// <param name="conexion"></param>
        /// <param name="transaccion"></param>
        /// <returns></returns>
        public static ExistenciaFisica RevertirExistenciaFisica(uint id, uint idusuario, DbConnection conexion = null, DbTransaction transaccion = null)
        {
            // The method returns the record itself rather than a bool, so the caller can see the
            // resulting state.
            Command command = CommandsHelper.GetCommand("ExistenciasFisicasKardex.Revertir");
            command["P_Id"] = id;
            command["P_Usuario"] = idusuario;

            // Stays null when the command returns 0 in P_Id.
            ExistenciaFisica request = null;
            using (TransactionWrapper wrapper = new TransactionWrapper(Globales.ConnectionString, conexion, transaccion))
            {
                // The argument is overwritten with the P_Id the command returns. It is this
                // returned id, not the one passed in, that gets re-read.
                id = command.GetUInt(wrapper, "P_Id");
                if (id != 0)
                    request = DAKardex.ObtenerExistenciaFisicaPorId(id, wrapper.Connection);

                // Commit runs after the re-read, and also when the returned id was 0.
                wrapper.Commit();
            }

            return request;
        }

        /// <summary>
        /// Divide la existencia física insertando una existencia disponible para su uso
        /// </summary>
        /// <param name="id">Identificador de la existencia física</param>
        /// <param name="cantidad">Cantidad a dividir</param>
        /// <param name="idusuario">Identificador de Usuario</param>
        /// <param name="idMotivoCambioEntrada">Identificador del motivo de cambio de entrada</param>
        /// <param name="conexion">Conexión a la base de datos</param>
        /// <param name="transaccion">Transacción</param>
        /// <returns></returns>
        public static ExistenciaFisica DividirExistenciaFisica(uint id, uint cantidad, uint idusuario, uint idMotivoCambioEntrada = 0, DbConnection conexion = null, DbTransaction transaccion = null)
        {
            // Same flow as the revert method: run the command, take the returned P_Id, then
            // re-read that record on the same connection.
            Command command = CommandsHelper.GetCommand("ExistenciasFisicasKardex.Dividir");
            command["P_Id"] = id;
            command["P_Cantidad"] = cantidad;
            // An idMotivoCambioEntrada of 0, which is the default, means no reason and is sent as
            // DBNull; 4 is sent as 4.
            command["P_IdMotivoCambioEntrada"] = idMotivoCambioEntrada > 0 ? (object)idMotivoCambioEntrada : DBNull.Value;
            command["P_Usuario"] = idusuario;

            ExistenciaFisica request = null;
            using (TransactionWrapper wrapper = new TransactionWrapper(Globales.ConnectionString, conexion, transaccion))
            {
                // The id read back here replaces the argument, and the record returned to the
                // caller is looked up by this returned id.
                id =  command.GetUInt(wrapper, "P_Id");
                if (id != 0)
                    request = DAKardex.ObtenerExistenciaFisicaPorId(id, wrapper.Connection);

                wrapper.Commit();
            }

            // Null when the command returned 0; otherwise the physical record found for the
            // returned id, which can also be null if no row matched.
            return request;
        }

        /// <summary>
        /// Cancela la existencia física
        /// </summary>
        /// <param name="id">Identificador</param>
        /// <param name="observaciones">Observaciones</param>
        /// <param name="aplicarProveedor">Aplicar en proveedor</param>
        /// <param name="idusuario">Identificador del usuario que cancela la existencia física</param>
        /// <param name="conexion"></param>
        /// <param name="transaccion"></param>
        public static bool CancelarExistenciaFisica(uint id, string observaciones, Logical aplicarProveedor, uint idusuario, DbConnection conexion = null, DbTransaction transaccion = null)
        {
            Command command = CommandsHelper.GetCommand("ExistenciasFisicasKardex.Cancelar");
            command["P_Id"] = id;
            command["P_Observaciones"] = observaciones;
            // The Logical flag is converted to its code string by LogicalHelper before sending.
            command["P_AplicarProveedor"] = LogicalHelper.ToString(aplicarProveedor);
            command["P_Usuario"] = idusuario;
            // Running and committing the command are delegated to TryCommit, which receives the
            // same connection string, connection and transaction as the other writes. Its bool is
            // returned as it is.
            return command.TryCommit(Globales.ConnectionString,conexion, transaccion);
        }
        #endregion

        #region Existencias disponibles
        /// <summary>
        /// Obtiene la información de la existencia disponible por el ID
        /// </summary>
        /// <param name="id">Identificador</param>
        /// <param name="conexion"></param>
        /// <returns></returns>
        public static ExistenciaDisponible ObtenerExistenciaDisponiblePorId(uint id, DbConnection conexion = null)
        {
            // Same lookup pattern as the physical case, against the command for available stock.
            Command command = CommandsHelper.GetCommand("ExistenciasDispKardex.ObtenerPorId");
            command["P_Id"] = id;

            // The entity must be built before the using blocks dispose the reader on return.
            using (ConnectionWrapper wrapper = new ConnectionWrapper(Globales.ConnectionString, conexion))
            using (DbDataReader reader = SqlHelper.ExecuteReader(wrapper, command))
                if (reader.Read())
                    return new ExistenciaDisponible(reader);

            // Null when no row is read.
            return null;
        }

        /// <summary>
        /// Obtiene la existencia disponible
        /// </summary>
        /// <param name="request">Filtro de existencia disponible</param>
        /// <param name="pagina">Página de resultados</param>
        /// <param name="registros">Registros por página</param>
        /// <param name="conexion">Conexión a la base de datos</param>
        /// <returns></returns>
        public static ExistenciasDisponibles ObtenerExistenciaDisponible(ExistenciaDisponible request, uint pagina = 0, uint registros = 0, DbConnection conexion = null)
        {
            // Always returned, so an empty result gives an empty collection and never null.
            ExistenciasDisponibles collection = new ExistenciasDisponibles();

            Command command = CommandsHelper.GetCommand("ExistenciasDispKardex.Obtener");
            // This filter has no date range and no reference branch, and its status goes through
            // StatusMovimientoDisponibleHelper.
            command["P_CveOrigen"] = TipoOrigenFisicoHelper.ToString(request.Origen);
            command["P_IdOrigen"] = request.IdOrigen;
            command["P_CveTipo"] = TipoMovimientoHelper.ToString(request.Movimiento);
            command["P_CveMotivo"] = MotivoFisicoHelper.ToString(request.Motivo);
            command["P_IdArticulo"] = request.IdArticulo;
            command["P_IdSucursal"] = request.IdSucursal;
            command["P_CveStatus"] = StatusMovimientoDisponibleHelper.ToString(request.Status);
            // Paging values pass straight through, with 0 as the default for both.
            command["P_Pagina"] = pagina;
            command["P_Registros"] = registros;

            using (ConnectionWrapper wrapper = new ConnectionWrapper(Globales.ConnectionString, conexion))
            using (DbDataReader reader = SqlHelper.ExecuteReader(wrapper, command))
                collection.Extract(reader);

            return collection;
        }

        /// <summary>
        /// Guarda la existencia disponible
        /// </summary>
        /// <param name="request">Existencia disponible</param>
        /// <param name="conexion"></param>
        /// <param name="transaccion"></param>
        /// <returns></returns>
        public static bool GuardarExistenciaDisponible(ExistenciaDisponible request, DbConnection conexion = null, DbTransaction transaccion = null)
        {
            // Same save-then-observations flow as the physical save, but sent to the commands for
            // available stock.
            Command command = CommandsHelper.GetCommand("ExistenciasDispKardex.Guardar");
            command["P_Id"] = request.Id;
            command["P_CveOrigen"] = TipoOrigenFisicoHelper.ToString(request.Origen);
            // Unlike the physical save, IdOrigen is sent as it is, so 0 is sent as 0 and not as
            // DBNull. No reference branch is sent.
            command["P_IdOrigen"] = request.IdOrigen;
            command["P_CveTipo"] = TipoMovimientoHelper.ToString(request.Movimiento);
            command["P_CveMotivo"] = MotivoFisicoHelper.ToString(request.Motivo);
            command["P_IdArticulo"] = request.IdArticulo;
            command["P_Cantidad"] = request.Cantidad;
            command["P_IdSucursal"] = request.IdSucursal;
            command["P_CveStatus"] = StatusMovimientoDisponibleHelper.ToString(request.Status);
            command["P_Usuario"] = request.ModificadoPor;

            // False unless the command returns a nonzero identity.
            bool saved = false;
            using (TransactionWrapper wrapper = new TransactionWrapper(Globales.ConnectionString, conexion, transaccion))
            {
                // P_Id is read back as the stored identity; 0 leaves the request untouched and the
                // result false.
                uint identity = command.GetUInt(wrapper, "P_Id");
                if (identity != 0)
                {
                    // Copies the identity back so the caller's object matches the stored row.
                    request.Id = identity;
                    if (!string.IsNullOrWhiteSpace(request.Observaciones))
                    {
                        // Observations are saved on the same wrapper, and only when they are
                        // non-blank, so they commit with the record.
                        Command observaciones = CommandsHelper.GetCommand("ExistenciasDispKardex.GuardarObservaciones");
                        observaciones["P_Id"] = identity;
                        observaciones["P_Observaciones"] = request.Observaciones;
                        observaciones["P_Usuario"] = request.ModificadoPor;
                        SqlHelper.ExecuteNonQuery(wrapper, observaciones);
                    }
                    saved = true;
                }
                    
                // Commit runs on both the saved and the not-saved paths.
                wrapper.Commit();
            }

            return saved;
        }
        #endregion

        #region Existencias fiscales
        /// <summary>
        /// Obtiene la información de la existencia fiscal por el ID
        /// </summary>
        /// <param name="id">Identificador</param>
        /// <param name="conexion"></param>
        /// <returns></returns>
        public static ExistenciaFiscal ObtenerExistenciaFiscalPorId(uint id, DbConnection conexion = null)
        {
            // Fiscal lookup with the same single-row, null-if-absent behaviour as the other two
            // kinds.
            Command command = CommandsHelper.GetCommand("ExistenciasFiscalesKardex.ObtenerPorId");
            command["P_Id"] = id;

            // The entity is built before the reader is disposed on return.
            using (ConnectionWrapper wrapper = new ConnectionWrapper(Globales.ConnectionString, conexion))
            using (DbDataReader reader = SqlHelper.ExecuteReader(wrapper, command))
                if (reader.Read())
                    return new ExistenciaFiscal(reader);

            return null;
        }

        /// <summary>
        /// Obtiene la información de la existencia fiscal
        /// </summary>
        /// <param name="request">Filtro de existencia fiscal</param>
        /// <param name="pagina">Página de resultados</param>
        /// <param name="registros">Registros por página</param>
        /// <param name="conexion">Conexión a la base de datos</param>
        /// <returns></returns>
        public static ExistenciasFiscales ObtenerExistenciaFiscal(ExistenciaFiscal request, uint pagina = 0, uint registros = 0, DbConnection conexion = null)
        {
            // Always returned, never null.
            ExistenciasFiscales collection = new ExistenciasFiscales();

            Command command = CommandsHelper.GetCommand("ExistenciasFiscalesKardex.Obtener");
            // Fiscal records use their own origin, reason and status helpers, and this filter has
            // no branch and no dates.
            command["P_CveOrigen"] = TipoOrigenFiscalHelper.ToString(request.Origen);
            command["P_IdOrigen"] = request.IdOrigen;
            command["P_CveTipo"] = TipoMovimientoHelper.ToString(request.Movimiento);
            command["P_CveMotivo"] = MotivoFiscalHelper.ToString(request.Motivo);
            command["P_IdArticulo"] = request.IdArticulo;
            command["P_CveStatus"] = StatusMovimientoHelper.ToString(request.Status);
            command["P_Pagina"] = pagina;
            command["P_Registros"] = registros;

            using (ConnectionWrapper wrapper = new ConnectionWrapper(Globales.ConnectionString, conexion))
            using (DbDataReader reader = SqlHelper.ExecuteReader(wrapper, command))
                collection.Extract(reader);

            return collection;
        }

        /// <summary>
        /// Guarda la existencia fiscal
        /// </summary>
        /// <param name="request">Existencia fiscal</param>
        /// <param name="conexion"></param>
        /// <param name="transaccion"></param>
        /// <returns></returns>
        public static bool GuardarExistenciaFiscal(ExistenciaFiscal request, DbConnection conexion = null, DbTransaction transaccion = null)
        {
            // Same save flow as the other kinds. The fiscal parameters carry no branch or
            // reference id.
            Command command = CommandsHelper.GetCommand("ExistenciasFiscalesKardex.Guardar");
            command["P_Id"] = request.Id;
            command["P_CveOrigen"] = TipoOrigenFiscalHelper.ToString(request.Origen);
            // IdOrigen is sent as it is, with no mapping of 0 to DBNull.
            command["P_IdOrigen"] = request.IdOrigen;
            command["P_CveTipo"] = TipoMovimientoHelper.ToString(request.Movimiento);
            command["P_CveMotivo"] = MotivoFiscalHelper.ToString(request.Motivo);
            command["P_IdArticulo"] = request.IdArticulo;
            command["P_Cantidad"] = request.Cantidad;            
            command["P_CveStatus"] = StatusMovimientoHelper.ToString(request.Status);
            command["P_Usuario"] = request.ModificadoPor;

            // False unless a nonzero identity comes back.
            bool saved = false;
            using (TransactionWrapper wrapper = new TransactionWrapper(Globales.ConnectionString, conexion, transaccion))
            {
                // The returned P_Id decides success, and on success it is copied onto the request.
                uint identity = command.GetUInt(wrapper, "P_Id");
                if (identity != 0)
                {
                    request.Id = identity;
                    if (!string.IsNullOrWhiteSpace(request.Observaciones))
                    {
                        // The fiscal observations command runs on the same wrapper only for
                        // non-blank text.
                        Command observaciones = CommandsHelper.GetCommand("ExistenciasFiscalesKardex.GuardarObservaciones");
                        observaciones["P_Id"] = identity;
                        observaciones["P_Observaciones"] = request.Observaciones;
                        observaciones["P_Usuario"] = request.ModificadoPor;
                        SqlHelper.ExecuteNonQuery(wrapper, observaciones);
                    }
                    saved = true;
                }
                // Commit runs whether or not the save produced an identity.
                wrapper.Commit();
            }

            return saved;
        }
        #endregion

        #region Motivos de cambio de entrada
        /// <summary>
        /// Obtiene todos los motivos de cambio de entrada activos
        /// </summary>
        /// <param name="movimiento">Identificador del tipo de movimiento</param>
        /// <param name="status">Estatus</param>
        /// <param name="pagina">Página de resultados</param>
        /// <param name="registros">Registros por página</param>
        /// <param name="conexion">Conexión a la base de datos</param>
        /// <returns></returns>
        public static MotivosCambioEntrada ObtenerPorTipoStatus(TipoMovimiento movimiento, Status status = Status.Activo, int pagina = 0, int registros = 0, DbConnection conexion = null)
        {
            // Paging arguments here are int and not uint as elsewhere, and status defaults to
            // Activo, so callers that omit it get only active reasons.
            Command command = CommandsHelper.GetCommand("MotivosCambioEntrada.ObtenerPorTipoStatus");
            command["P_CveTipo"] = TipoMovimientoHelper.ToString(movimiento);
            command["P_CveStatus"] = StatusHelper.ToString(status);
            command["P_Pagina"] = pagina;
            command["P_Registros"] = registros;

            // The collection's constructor must read every row before the return leaves the using
            // blocks and disposes the reader.
            using (ConnectionWrapper wrapper = new ConnectionWrapper(Globales.ConnectionString, conexion))
            using (DbDataReader reader = SqlHelper.ExecuteReader(wrapper, command))
                return new MotivosCambioEntrada(reader);
        }



        #endregion

        #region Solicitudes de notas de crédito

        /// <summary>
        /// Obtiene la existencia física de solicitud de nota de crédito
        /// </summary>
        /// <param name="request">Filtro de existencia física</param>
        /// <param name="fechaInicial">Fecha inicial</param>
        /// <param name="fechaFinal">Fecha Final</param>
        /// <param name="pagina">Página de resultados</param>
        /// <param name="registros">Registros por página</param>
        /// <param name="conexion">Conexión a la base de datos</param>
        /// <returns></returns>
        public static ExistenciasFisicas ObtenerSolicitudesNotasCredito(ExistenciaFisica request, DateTime fechaInicial, DateTime fechaFinal, uint pagina = 0, uint registros = 0, DbConnection conexion = null)
        {
            // Always returned, never null. Credit-note requests come back as physical records.
            ExistenciasFisicas collection = new ExistenciasFisicas();

            // Uses the same filter fields and helpers as ObtenerExistenciaFisica but a separate
            // command, so both methods fill the same parameter names.
            Command command = CommandsHelper.GetCommand("ComprasSolicitudNC.Obtener");
            command["P_CveOrigen"] = TipoOrigenFisicoHelper.ToString(request.Origen);
            command["P_IdOrigen"] = request.IdOrigen;
            command["P_CveTipo"] = TipoMovimientoHelper.ToString(request.Movimiento);
            command["P_CveMotivo"] = MotivoFisicoHelper.ToString(request.Motivo);
            command["P_IdArticulo"] = request.IdArticulo;
            command["P_IdSucursal"] = request.IdSucursal;
            command["P_IdSucursalRef"] = request.IdReferencia;
            // Both date bounds are always sent, as in the physical query.
            command["P_FechaInicial"] = fechaInicial;
            command["P_FechaFinal"] = fechaFinal;
            command["P_CveStatus"] = StatusMovimientoFisicoHelper.ToString(request.Status);
            // Paging defaults to 0 and is passed unchanged.
            command["P_Pagina"] = pagina;
            command["P_Registros"] = registros;

            // Extract reads from the reader inside the using blocks, before the wrapper and reader
            // are disposed.
            using (ConnectionWrapper wrapper = new ConnectionWrapper(Globales.ConnectionString, conexion))
            using (DbDataReader reader = SqlHelper.ExecuteReader(wrapper, command))
                collection.Extract(reader);

            // The collection built above is returned, whether or not Extract added rows.
            return collection;
        }

        #endregion
    }
}
