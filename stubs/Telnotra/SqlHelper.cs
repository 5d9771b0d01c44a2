// Stand-in for the Telnotra framework (not the maker's code): runs a command on a wrapper's connection through MySqlConnector.
using System.Data;
using System.Data.Common;
using MySqlConnector;
using Telnotra.Data.Commands;
using Telnotra.Data.Wrappers;

namespace Telnotra.Data
{
    public static class SqlHelper
    {
        public static DbDataReader ExecuteReader(ConnectionWrapper wrapper, Command command)
        {
            return command.Preparar(wrapper).ExecuteReader();
        }

        // Runs the command; an output parameter that comes back NULL reads as DBNull.Value.
        public static int ExecuteNonQuery(ConnectionWrapper wrapper, Command command)
        {
            return command.Preparar(wrapper).ExecuteNonQuery();
        }

        public static DataSet ExecuteDataset(ConnectionWrapper wrapper, Command command)
        {
            DataSet dataset = new DataSet();
            new MySqlDataAdapter(command.Preparar(wrapper)).Fill(dataset);
            return dataset;
        }
    }
}
