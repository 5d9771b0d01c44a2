/*
 * Holds the entities for kardex movements: physical, available and fiscal movement records, serial
 * numbers and the reasons for change on entry, each with a collection type. Cantidad is unsigned,
 * so direction comes from Movimiento (Entrada or Salida). The example program builds an
 * ExistenciaFisica with Origen, Movimiento, Motivo, IdArticulo, Cantidad, IdSucursal and
 * Observaciones. It saves it through BMAlmacenes, then reads entrada.Id to authorize and apply it,
 * so the save step must leave the ID on the entity.
 */
using System;
using System.Data;
using System.Data.Common;
using Telnotra.Entities;

namespace Evlatia.Entities
{
    public class ExistenciaFisica : Entity
    {
        public ExistenciaFisica()
        {
        }

        /// <summary>
        /// The record is handed to the Entity base constructor.
        /// </summary>
        public ExistenciaFisica(IDataRecord reader) : base(reader)
        {
        }

        public uint Id { get; set; }
        public TipoOrigenFisico Origen { get; set; }
        public uint IdOrigen { get; set; }
        public TipoMovimiento Movimiento { get; set; }
        public MotivoFisico Motivo { get; set; }
        public uint IdArticulo { get; set; }
        public uint Cantidad { get; set; }
        public uint IdSucursal { get; set; }
        public uint IdReferencia { get; set; }
        /// <summary>
        /// Physical movements can also be Solicitado, a state the other two movement kinds lack.
        /// </summary>
        public StatusMovimientoFisico Status { get; set; }
        public string Observaciones { get; set; }
        /// <summary>
        /// Uses Logical, so it is saved as "S" or "N", or as null when left at 0.
        /// </summary>
        public Logical AplicarProveedor { get; set; }
        public uint IdMotivoCambioEntrada { get; set; }
        public DateTime Fecha { get; set; }
        public uint ModificadoPor { get; set; }
    }

    public class ExistenciasFisicas : EntityCollection<ExistenciaFisica>
    {
        public ExistenciasFisicas()
        {
        }

        /// <summary>
        /// Passes an initial capacity to the base collection, which helps when the number of
        /// movements is known in advance.
        /// </summary>
        public ExistenciasFisicas(int capacity) : base(capacity)
        {
        }
    }

    public class ExistenciaDisponible : Entity
    {
        public ExistenciaDisponible()
        {
        }

        public ExistenciaDisponible(IDataRecord reader) : base(reader)
        {
        }

        public uint Id { get; set; }
        public TipoOrigenFisico Origen { get; set; }
        public uint IdOrigen { get; set; }
        public TipoMovimiento Movimiento { get; set; }
        public MotivoFisico Motivo { get; set; }
        public uint IdArticulo { get; set; }
        public uint Cantidad { get; set; }
        public uint IdSucursal { get; set; }
        public StatusMovimientoDisponible Status { get; set; }
        public string Observaciones { get; set; }
        public DateTime Fecha { get; set; }
        public uint ModificadoPor { get; set; }
    }

    public class ExistenciasDisponibles : EntityCollection<ExistenciaDisponible>
    {
    }

    /// <summary>
    /// Unlike the physical and available movements, this one has no branch field and no Traspaso
    /// origin.
    /// </summary>
    public class ExistenciaFiscal : Entity
    {
        public ExistenciaFiscal()
        {
        }

        public ExistenciaFiscal(IDataRecord reader) : base(reader)
        {
        }

        public uint Id { get; set; }
        public TipoOrigenFiscal Origen { get; set; }
        public uint IdOrigen { get; set; }
        public TipoMovimiento Movimiento { get; set; }
        public MotivoFiscal Motivo { get; set; }
        public uint IdArticulo { get; set; }
        public uint Cantidad { get; set; }
        public StatusMovimiento Status { get; set; }
        public string Observaciones { get; set; }
        public DateTime Fecha { get; set; }
        public uint ModificadoPor { get; set; }
    }

    public class ExistenciasFiscales : EntityCollection<ExistenciaFiscal>
    {
    }

    public class SerieArticulo : Entity
    {
        public uint Id { get; set; }
        /// <summary>
        /// Links a serial number to a kardex movement by that movement's ID.
        /// </summary>
        public uint IdKardex { get; set; }
        public string Serie { get; set; }
        public Status Status { get; set; }
        public uint ModificadoPor { get; set; }
    }

    public class SeriesArticulos : EntityCollection<SerieArticulo>
    {
    }

    public class MotivoCambioEntrada : Entity
    {
        public uint Id { get; set; }
        public string Descripcion { get; set; }
        /// <summary>
        /// Its Movimiento tells whether the reason applies to entries or exits, and
        /// ExistenciaFisica refers to it through IdMotivoCambioEntrada.
        /// </summary>
        public TipoMovimiento Movimiento { get; set; }
        public Status Status { get; set; }
    }

    public class MotivosCambioEntrada : EntityCollection<MotivoCambioEntrada>
    {
        /// <summary>
        /// Declares only this reader constructor, so the collection cannot be created empty with
        /// new MotivosCambioEntrada().
        /// </summary>
        public MotivosCambioEntrada(DbDataReader reader) : base(reader)
        {
        }
    }
}
