/*
 * Describes stock per branch and article, and builds richer views on a common base.
 * ExistenciaArticulo adds the article data, and then either a price or a branch name is added on
 * top. Each level has a collection whose DbDataReader constructor passes the reader to
 * EntityCollection.
 */
using System.Data;
using System.Data.Common;
using Telnotra.Entities;

namespace Evlatia.Entities
{
    public class Existencia : Entity
    {
        public Existencia()
        {
        }

        /// <summary>
        /// Passes the record to the Entity base constructor to fill the entity.
        /// </summary>
        public Existencia(IDataRecord reader) : base(reader)
        {
        }

        public uint IdSucursal { get; set; }
        public uint IdArticulo { get; set; }
        /// <summary>
        /// Being uint, a quantity can never be negative.
        /// </summary>
        public uint Cantidad { get; set; }
    }

    public class Existencias : EntityCollection<Existencia>
    {
        public Existencias()
        {
        }

        /// <summary>
        /// The collections that pair with these entities all have the same two constructors.
        /// </summary>
        public Existencias(DbDataReader reader) : base(reader)
        {
        }
    }

    /// <summary>
    /// Declares no constructor, so only the implicit parameterless one exists, and its derived
    /// types have the same.
    /// </summary>
    public class ExistenciaArticulo : Existencia
    {
        public string Clave { get; set; }
        public string Descripcion { get; set; }
        public uint IdLinea { get; set; }
        public uint IdTroncal { get; set; }
    }

    public class ExistenciaArticulos : EntityCollection<ExistenciaArticulo>
    {
        public ExistenciaArticulos()
        {
        }

        public ExistenciaArticulos(DbDataReader reader) : base(reader)
        {
        }
    }

    public class ExistenciaArticuloPrecio : ExistenciaArticulo
    {
        public decimal Precio { get; set; }
    }

    public class ExistenciaArticulosPrecio : EntityCollection<ExistenciaArticuloPrecio>
    {
        public ExistenciaArticulosPrecio()
        {
        }

        public ExistenciaArticulosPrecio(DbDataReader reader) : base(reader)
        {
        }
    }

    public class ExistenciaDescripcion : ExistenciaArticulo
    {
        public string Sucursal { get; set; }
    }

    public class ExistenciasDescripcion : EntityCollection<ExistenciaDescripcion>
    {
        public ExistenciasDescripcion()
        {
        }

        public ExistenciasDescripcion(DbDataReader reader) : base(reader)
        {
        }
    }
}
