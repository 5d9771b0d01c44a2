// Stand-in for the Telnotra framework (not the maker's code): entities filled from a row by column name, collections from a reader, and its exception.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Reflection;

namespace Telnotra.Entities
{
    public abstract class Entity
    {
        protected Entity()
        {
        }

        protected Entity(IDataRecord record)
        {
            Fill(record);
        }

        // Sets each property named as a column; an enum takes the character code stored in its column.
        public virtual void Fill(IDataRecord record)
        {
            for (int i = 0; i < record.FieldCount; i++)
            {
                PropertyInfo propiedad = GetType().GetProperty(record.GetName(i));
                object valor = record.GetValue(i);
                if (propiedad == null || valor is DBNull)
                    continue;
                Type tipo = propiedad.PropertyType;
                propiedad.SetValue(this, tipo.IsEnum ? Enum.ToObject(tipo, (int)Convert.ToString(valor)[0]) : Convert.ChangeType(valor, tipo));
            }
        }
    }

    public interface IEntityCollection
    {
        void Extract(DbDataReader reader);
    }

    public class EntityCollection<T> : List<T>, IEntityCollection where T : Entity, new()
    {
        public EntityCollection()
        {
        }

        public EntityCollection(int capacity) : base(capacity)
        {
        }

        public EntityCollection(DbDataReader reader)
        {
            Extract(reader);
        }

        public void Extract(DbDataReader reader)
        {
            while (reader.Read())
            {
                T entidad = new T();
                entidad.Fill(reader);
                Add(entidad);
            }
        }
    }
}

namespace Telnotra.Exceptions
{
    public class TelnotraException : Exception
    {
        public TelnotraException(string message) : base(message)
        {
        }
    }
}
