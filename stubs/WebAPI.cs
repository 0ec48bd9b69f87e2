// Stand-in for the vendor's platform (WebAPI), which is not part of this program.
// SQLExecutePlatLiveSYS stands for the customer and licence platform: as a licence server it
// always refuses, answering every query with no rows. SQLExecutePlatBellaLin stands for the
// distribution platform: it runs the query on the local MariaDB (root, empty password), whose
// table bellalin.software_versao_arquivo is created by stubs/plataforma.sql.
using System.Data;
using System.Threading.Tasks;

namespace Instalador
{
    public static class WebAPI
    {
        public static Task<QueryObj> SQLExecutePlatLiveSYS(string sql, string clientid, string softwareid, string chaveprivada)
        {
            return Task.FromResult(new QueryObj());
        }

        public static Task<QueryObj> SQLExecutePlatBellaLin(string sql, string clientid, string softwareid, string chaveprivada)
        {
            QueryObj queryobj = new QueryObj();
            db banco = new db { connString = "server=localhost;port=3306;user id=root;password=" };
            if (!banco.ExecutaQuery(queryobj.Structure.TableObj, sql, true))
            {
                queryobj.Error.IsError = true;
                queryobj.Error.MsgError = banco.msgerro;
            }
            banco.close();
            return Task.FromResult(queryobj);
        }
    }

    public class QueryObj
    {
        public QueryError Error = new QueryError();
        public QueryStructure Structure = new QueryStructure();

        public class QueryError
        {
            public bool IsError;
            public string MsgError = "";
        }

        public class QueryStructure
        {
            public DataTable TableObj = new DataTable();
        }
    }
}
