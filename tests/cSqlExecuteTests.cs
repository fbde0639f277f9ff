/*
 * Runs the cSqlExecute helpers against the database named by Service1.sCon. MakeTable first
 * rebuilds a table of two people and their cities under a name of the test's own choosing, and the
 * test then queries that table. The tests also check that SqlExec returns errors as text, that a
 * failed query gives an empty DataSet, that SqlConsultaDsStruct gives columns then rows, and how
 * the string helpers behave.
 */
using System.Data;
using System.Data.SqlClient;
using ExecuteSql;
using wcfcrediario;
using Xunit;

namespace Tests
{
    public class cSqlExecuteTests
    {
        static void MakeTable(string sTable)
        {
            using (SqlConnection con = new SqlConnection(Service1.sCon))
            {
                // Dropping the table first lets a test run again on a database where the table is
                // left from an earlier run.
                SqlCommand cmd = new SqlCommand("drop table if exists " + sTable + "; create table " + sTable + " (Nome varchar(30), Cidade varchar(20)); "
                    + "insert into " + sTable + " values (@nome1, @cidade1), (@nome2, @cidade2)", con);
                cmd.Parameters.AddWithValue("@nome1", "Ana");
                cmd.Parameters.AddWithValue("@cidade1", "Recife");
                // The apostrophe goes in as a parameter, so the value needs no escaping; the tests
                // read it back unchanged.
                cmd.Parameters.AddWithValue("@nome2", "D'Ávila");
                cmd.Parameters.AddWithValue("@cidade2", "Natal");
                con.Open();
                cmd.ExecuteNonQuery();
            }
        }

        [Fact]
        public void SqlExecPassesNullAsEmptyAndReturnsErrorsAsText()
        {
            Assert.Equal("<USP_WS_SUPPORT></USP_WS_SUPPORT>", cSqlExecute.SqlExec("USP_WS_SUPPORT", null, Service1.sCon));
            Assert.Contains("USP_WS_NONE does not exist", cSqlExecute.SqlExec("USP_WS_NONE", "<a/>", Service1.sCon));
        }

        [Fact]
        public void SqlConsultaDsFillsConsultaDsOrGivesAnEmptyDataSet()
        {
            MakeTable("ClienteDs");
            DataSet ds = cSqlExecute.SqlConsultaDs("select Nome, Cidade from ClienteDs order by Nome", Service1.sCon);
            // Ordered by Nome, "Ana" sorts before "D'Ávila", so row 1 of the table named
            // ConsultaDs is D'Ávila.
            Assert.Equal("D'Ávila", ds.Tables["ConsultaDs"].Rows[1]["Nome"]);
            // Querying a table that does not exist yields a DataSet with no tables rather than an
            // exception.
            Assert.Empty(cSqlExecute.SqlConsultaDs("select Nome from Nenhuma", Service1.sCon).Tables);
        }

        [Fact]
        public void SqlConsultaDtReturnsTheRows()
        {
            MakeTable("ClienteDt");
            DataTable dt = cSqlExecute.SqlConsultaDt("select Cidade from ClienteDt where Nome = 'Ana'", Service1.sCon);
            Assert.Equal("Recife", Assert.Single(dt.Select())[0]);
        }

        [Fact]
        public void SqlConsultaDsStructGivesColumnsThenRowsAndDropsItsTable()
        {
            MakeTable("ClienteStruct");
            DataSet ds = cSqlExecute.SqlConsultaDsStruct("select Nome, Cidade from ClienteStruct", Service1.sCon);
            // Row 1 of the first table describes the second selected column: name Cidade, type
            // varchar and length 20, as MakeTable declared it.
            Assert.Equal(new object[] { "Cidade", "varchar", "20" }, new[] { ds.Tables[0].Rows[1][1], ds.Tables[0].Rows[1][2], ds.Tables[0].Rows[1][3] });
            Assert.Equal(2, ds.Tables[1].Rows.Count);
            // No table whose name starts with Tmp may remain after the call.
            Assert.Empty(cSqlExecute.SqlConsultaDt("select table_name from information_schema.tables where table_name like 'Tmp%'", Service1.sCon).Rows);
            // Upper-case keywords and a where clause must work as well as the lower-case form.
            ds = cSqlExecute.SqlConsultaDsStruct("SELECT Nome FROM ClienteStruct WHERE Nome = 'Ana'", Service1.sCon);
            Assert.Equal("Nome", Assert.Single(ds.Tables[0].Select())[1]);
            Assert.Equal("Ana", Assert.Single(ds.Tables[1].Select())[0]);
        }

        [Fact]
        public void TextHelpers()
        {
            // The text between the two markers keeps the space before "from"; a missing end marker
            // gives an empty string, and the third case shows that matching ignores case.
            Assert.Equal("a, b ", cSqlExecute.getBetween("select a, b from t", "select ", "from"));
            Assert.Equal("", cSqlExecute.getBetween("select a from t", "select ", "where"));
            Assert.Equal("a ", cSqlExecute.getBetween("SELECT a FROM t", "select ", "from"));
            // Each single quote is doubled.
            Assert.Equal("D''Ávila", cSqlExecute.ReplaceEscape("D'Ávila"));
        }
    }
}
