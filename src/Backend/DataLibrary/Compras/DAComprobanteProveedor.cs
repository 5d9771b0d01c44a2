/*
 * Saves credit-note requests to suppliers and their item lines. Each method copies the entity's
 * fields into the parameters of a named stored command, runs it through a TransactionWrapper,
 * writes the ID read back from P_Id onto the entity and then commits. A line refers to its header
 * through IdSolicitud, so the header has to be saved first to get the ID its lines carry. The
 * optional connection and transaction go to the wrapper together with Globales.ConnectionString.
 */
using System.Data.Common;
using Evlatia.DataLibrary.Configuration;
using Evlatia.Entities;
using Telnotra.Data;
using Telnotra.Data.Commands;
using Telnotra.Data.Wrappers;

namespace Evlatia.DataLibrary.Data
{
    /// <summary>
    /// Comprobantes de proveedores: solicitudes de notas de crédito
    /// </summary>
    public class DAComprobanteProveedor
    {
        /// <summary>
        /// Guarda la solicitud de nota de crédito y le asigna su ID
        /// </summary>
        /// <param name="registro">Solicitud de nota de crédito</param>
        /// <param name="conexion"></param>
        /// <param name="transaccion"></param>
        /// <returns></returns>
        public static bool GuardarSolicitudNotaCredito(SolicitudNotaCredito registro, DbConnection conexion = null, DbTransaction transaccion = null)
        {
            Command command = CommandsHelper.GetCommand("ComprasSolicitudNC.Guardar");
            command["P_Id"] = registro.Id;
            command["P_IdOrigen"] = registro.IdOrigen;
            command["P_IdOrden"] = registro.IdOrden;
            command["P_Fecha"] = registro.Fecha;
            command["P_IdProveedor"] = registro.IdProveedor;
            command["P_Referencia"] = registro.Referencia;
            command["P_Observaciones"] = registro.Observaciones;
            command["P_PorcentajeImpuesto"] = registro.PorcentajeImpuesto;
            command["P_Impuesto"] = registro.Impuesto;
            command["P_Importe"] = registro.Importe;
            command["P_TotalArticulos"] = registro.TotalArticulos;
            // Enum fields are sent as one-character keys, for example SolicitudNCOrigen.Kardex
            // gives "K". An enum left at its default 0 gives null.
            command["P_CveOrigen"] = SolicitudNCOrigenHelper.ToString(registro.Origen);
            command["P_CveStatus"] = SolicitudNCStatusHelper.ToString(registro.Status);
            command["P_Usuario"] = registro.ModificadoPor;

            // The wrapper is disposed when the using block ends. If the command throws, Commit is
            // never reached.
            using (TransactionWrapper wrapper = new TransactionWrapper(Globales.ConnectionString, conexion, transaccion))
            {
                // The entity's Id is replaced with the value read back from P_Id, before the
                // commit.
                registro.Id = command.GetUInt(wrapper, "P_Id");
                wrapper.Commit();
            }
            // Returns false only when the ID read back is 0.
            return registro.Id != 0;
        }

        /// <summary>
        /// Guarda el detalle de una solicitud de nota de crédito
        /// </summary>
        /// <param name="registro">Detalle de la solicitud</param>
        /// <param name="conexion"></param>
        /// <param name="transaccion"></param>
        /// <returns></returns>
        public static bool GuardarSolicitudNCDetalle(SolicitudNCDetalle registro, DbConnection conexion = null, DbTransaction transaccion = null)
        {
            Command command = CommandsHelper.GetCommand("ComprasSolicitudNCDetalle.Guardar");
            command["P_Id"] = registro.Id;
            command["P_IdSolicitud"] = registro.IdSolicitud;
            command["P_IdArticulo"] = registro.IdArticulo;
            command["P_Cantidad"] = registro.Cantidad;
            command["P_Unitario"] = registro.Unitario;
            command["P_Impuesto"] = registro.Impuesto;
            command["P_Importe"] = registro.Importe;
            command["P_IdMotivoCambio"] = registro.IdMotivoCambio;
            // The line's Status goes through StatusHelper, giving "A", "I" or "C", or null when
            // the value is 0.
            command["P_CveStatus"] = StatusHelper.ToString(registro.Status);
            command["P_Usuario"] = registro.ModificadoPor;

            using (TransactionWrapper wrapper = new TransactionWrapper(Globales.ConnectionString, conexion, transaccion))
            {
                // Same write-back as in the header: the ID is stored on the line before the
                // commit, so callers can read registro.Id once the method returns.
                registro.Id = command.GetUInt(wrapper, "P_Id");
                wrapper.Commit();
            }
            return registro.Id != 0;
        }
    }
}
