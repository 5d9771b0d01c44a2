/*
 * Holds the entities for purchases and for supplier credit-note requests, each deriving from the
 * library's Entity type. DACompras loads a Compra and its DetallesCompra by type, and
 * DAComprobanteProveedor sends each SolicitudNotaCredito and SolicitudNCDetalle field as a command
 * parameter of the same name.
 */
using System;
using System.Collections.Generic;
using Telnotra.Entities;

namespace Evlatia.Entities
{
    public class Compra : Entity
    {
        public uint Id { get; set; }
        public uint IdOrden { get; set; }
        public uint IdProveedor { get; set; }
        public decimal PorcentajeImpuesto { get; set; }
        /// <summary>
        /// Starts as an empty list, so it is not null unless a caller assigns null.
        /// </summary>
        public List<DetalleCompra> Detalles { get; set; } = new List<DetalleCompra>();
    }

    public class DetalleCompra : Entity
    {
        public uint Id { get; set; }
        public uint IdCompra { get; set; }
        public uint IdArticulo { get; set; }
        public uint Cantidad { get; set; }
        public decimal Unitario { get; set; }
    }

    /// <summary>
    /// DACompras.ObtenerDetallesCompra asks GetCollection for this type and casts the result back
    /// to it.
    /// </summary>
    public class DetallesCompra : EntityCollection<DetalleCompra>
    {
    }

    public class SolicitudNotaCredito : Entity
    {
        public uint Id { get; set; }
        public uint IdOrigen { get; set; }
        public uint IdOrden { get; set; }
        public DateTime Fecha { get; set; }
        public uint IdProveedor { get; set; }
        public uint Referencia { get; set; }
        public string Observaciones { get; set; }
        public decimal PorcentajeImpuesto { get; set; }
        public decimal Impuesto { get; set; }
        public decimal Importe { get; set; }
        public uint TotalArticulos { get; set; }
        /// <summary>
        /// Origen and Status are saved as their character keys through the matching helpers.
        /// </summary>
        public SolicitudNCOrigen Origen { get; set; }
        public SolicitudNCStatus Status { get; set; }
        public uint ModificadoPor { get; set; }
    }

    public class SolicitudNCDetalle : Entity
    {
        public uint Id { get; set; }
        public uint IdSolicitud { get; set; }
        public uint IdArticulo { get; set; }
        public uint Cantidad { get; set; }
        public decimal Unitario { get; set; }
        public decimal Impuesto { get; set; }
        public decimal Importe { get; set; }
        public uint IdMotivoCambio { get; set; }
        public Status Status { get; set; }
        public uint ModificadoPor { get; set; }
    }
}
