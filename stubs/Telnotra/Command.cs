// Stand-in for the Telnotra framework (not the maker's code): a named stored procedure and its parameters, run through MySqlConnector.
using System;
using System.Data;
using System.Data.Common;
using MySqlConnector;
using Telnotra.Data.Wrappers;
using Telnotra.Entities;

namespace Telnotra.Data.Commands
{
    public static class CommandsHelper
    {
        public static Command GetCommand(string name)
        {
            return new Command(name);
        }
    }

    public class Command
    {
        private readonly MySqlCommand comando;

        public Command(string name)
        {
            comando = new MySqlCommand("`" + name + "`") { CommandType = CommandType.StoredProcedure };
        }

        public MySqlParameterCollection Parameters => comando.Parameters;

        public object this[string name]
        {
            set
            {
                if (Parameters.Contains(name))
                    Parameters[name].Value = value;
                else
                    Parameters.AddWithValue(name, value);
            }
        }

        // Joins the wrapper's connection and transaction; a parameter of the procedure left unset goes as NULL.
        internal MySqlCommand Preparar(ConnectionWrapper wrapper)
        {
            comando.Connection = (MySqlConnection)wrapper.Connection;
            comando.Transaction = (MySqlTransaction)wrapper.Transaction;
            MySqlCommand procedimiento = new MySqlCommand(comando.CommandText, comando.Connection) { CommandType = CommandType.StoredProcedure };
            MySqlCommandBuilder.DeriveParameters(procedimiento);
            foreach (MySqlParameter parametro in procedimiento.Parameters)
                if (!Parameters.Contains(parametro.ParameterName))
                    Parameters.AddWithValue(parametro.ParameterName, DBNull.Value);
            return comando;
        }

        public uint GetUInt(ConnectionWrapper wrapper, string name)
        {
            SqlHelper.ExecuteNonQuery(wrapper, this);
            object valor = Parameters[name].Value;
            return valor is DBNull ? 0 : Convert.ToUInt32(valor);
        }

        public uint GetUInt(string connectionString, string name, DbConnection connection)
        {
            using (ConnectionWrapper wrapper = new ConnectionWrapper(connectionString, connection))
                return GetUInt(wrapper, name);
        }

        public object GetEntity(string connectionString, Type type, DbConnection connection)
        {
            Entity entidad = (Entity)Activator.CreateInstance(type);
            return Execute(connectionString, entidad, connection) ? entidad : null;
        }

        public bool Execute(string connectionString, Entity entity, DbConnection connection)
        {
            using (ConnectionWrapper wrapper = new ConnectionWrapper(connectionString, connection))
            using (DbDataReader reader = SqlHelper.ExecuteReader(wrapper, this))
            {
                if (!reader.Read())
                    return false;
                entity.Fill(reader);
                return true;
            }
        }

        public object GetCollection(string connectionString, Type type, DbConnection connection)
        {
            IEntityCollection coleccion = (IEntityCollection)Activator.CreateInstance(type);
            using (ConnectionWrapper wrapper = new ConnectionWrapper(connectionString, connection))
            using (DbDataReader reader = SqlHelper.ExecuteReader(wrapper, this))
                coleccion.Extract(reader);
            return coleccion;
        }

        // Runs the procedure in a transaction and commits it; true when it changed a row.
        public bool TryCommit(string connectionString, DbConnection connection, DbTransaction transaction)
        {
            using (TransactionWrapper wrapper = new TransactionWrapper(connectionString, connection, transaction))
            {
                bool cambio = SqlHelper.ExecuteNonQuery(wrapper, this) > 0;
                wrapper.Commit();
                return cambio;
            }
        }
    }
}
