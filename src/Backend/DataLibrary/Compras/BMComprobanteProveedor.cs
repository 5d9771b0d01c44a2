using System.Data.Common;
using Evlatia.DataLibrary.Data;
using Evlatia.Entities;

namespace Evlatia.DataLibrary
{
    /// <summary>
    /// Both methods pass the connection and transaction on unchanged, so a caller can save a
    /// request and its details on one transaction.
    /// </summary>
    public class BMComprobanteProveedor
    {
        //Guarda una solicitud de nota de crédito y le asigna su id.
        public static bool GuardarSolicitudNotaCredito(SolicitudNotaCredito registro, DbConnection conexion = null, DbTransaction transaccion = null)
        {
            return DAComprobanteProveedor.GuardarSolicitudNotaCredito(registro, conexion, transaccion);
        }

        //Guarda un detalle de una solicitud de nota de crédito.
        public static bool GuardarSolicitudNCDetalle(SolicitudNCDetalle registro, DbConnection conexion = null, DbTransaction transaccion = null)
        {
            return DAComprobanteProveedor.GuardarSolicitudNCDetalle(registro, conexion, transaccion);
        }
    }
}
