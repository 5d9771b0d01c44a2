// Stand-in for the Telnotra framework (not the maker's code): connection and transaction wrappers over MySqlConnector.
using System;
using System.Data.Common;
using MySqlConnector;

namespace Telnotra.Data.Wrappers
{
    // Opens a connection unless one is handed in, and closes only the one it opened.
    public class ConnectionWrapper : IDisposable
    {
        private readonly bool propia;

        public ConnectionWrapper(string connectionString, DbConnection connection = null)
        {
            propia = connection == null;
            if (propia)
            {
                // A command run on a connection with an open transaction runs inside it.
                connection = new MySqlConnection(new MySqlConnectionStringBuilder(connectionString) { IgnoreCommandTransaction = true }.ConnectionString);
                connection.Open();
            }
            Connection = connection;
        }

        public DbConnection Connection { get; }

        public virtual DbTransaction Transaction => null;

        public virtual void Dispose()
        {
            if (propia)
                Connection.Dispose();
        }
    }

    // Begins a transaction unless one is handed in; the owner of a handed transaction commits it.
    public class TransactionWrapper : ConnectionWrapper
    {
        private readonly DbTransaction transaccion;
        private bool propia;

        public TransactionWrapper(string connectionString, DbConnection connection = null, DbTransaction transaction = null)
            : base(connectionString, connection)
        {
            propia = transaction == null;
            transaccion = transaction ?? Connection.BeginTransaction();
        }

        public override DbTransaction Transaction => transaccion;

        public void Commit()
        {
            if (!propia)
                return;
            transaccion.Commit();
            propia = false;
        }

        public override void Dispose()
        {
            if (propia)
                transaccion.Rollback();
            base.Dispose();
        }
    }
}
