/*
 * A thin wrapper over one MySqlConnector connection. ExecutaQuery opens the connection on demand,
 * runs the SQL, and can load the rows into a DataTable. Failures return false and leave the
 * exception message in msgerro.
 */
using System;
using System.Data;
using MySqlConnector;

namespace Instalador
{
    public class db
    {
        public string connString = "";
        public string msgerro = "";
        private MySqlConnection conexao;

        // semdatabase: conecta sem a database da string de conexao (para cria-la).
        public bool open(bool semdatabase = false)
        {
            try
            {
                // This parses connString. A malformed string lands in the catch block like a
                // failed connection.
                MySqlConnectionStringBuilder builder = new MySqlConnectionStringBuilder(connString);
                if (semdatabase)
                    builder.Database = "";

                // Any earlier connection is disposed before it is replaced, so only one is held.
                close();
                conexao = new MySqlConnection(builder.ConnectionString);
                conexao.Open();
                return true;
            }
            catch (Exception e)
            {
                msgerro = e.Message;
                return false;
            }
        }

        public bool ExecutaNoQuery(string sql)
        {
            return ExecutaQuery(null, sql, false);
        }

        public bool ExecutaQuery(DataTable tabela, string sql, bool limpatabela)
        {
            // A lazy open always uses the database from connString. To connect without it, call
            // open(true) first.
            if ((conexao == null || conexao.State != ConnectionState.Open) && !open())
                return false;

            try
            {
                // Statements without result rows also go through ExecuteReader, which is how
                // ExecutaNoQuery runs them.
                using (MySqlCommand cmd = new MySqlCommand(sql, conexao))
                using (MySqlDataReader reader = cmd.ExecuteReader())
                {
                    if (tabela != null)
                    {
                        // Without limpatabela, Load merges the new rows into the existing ones.
                        if (limpatabela)
                            tabela.Clear();
                        tabela.Load(reader);
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                msgerro = e.Message;
                return false;
            }
        }

        public void close()
        {
            if (conexao != null)
                conexao.Dispose();
            conexao = null;
        }
    }
}
