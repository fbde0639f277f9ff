/*
 * Static helpers that run SQL Server commands through SqlClient and return a scalar string, a
 * DataSet or a DataTable, plus a path that copies a query's result into a dBASE file through the
 * Jet OLE DB provider. For the dBASE path, SqlConsultaDbf calls SqlConsultaDsStruct, which uses
 * getBetween to rewrite the query into a SELECT ... INTO a uniquely named table, then reads that
 * table's column metadata and rows in one batch. SqlConsultaDbf maps those column types to a
 * create table statement and inserts each row, escaping values with ReplaceEscape. The class keeps
 * no state between calls. SqlExec returns an exception's message as its result, and the two
 * DataSet methods write the message to the console and return the DataSet as filled so far.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.IO;

namespace ExecuteSql
{
    public class cSqlExecute
    {
        //procedure retorna string 
        public static string SqlExec(string sProc, string sXml, string sCon)
        {
            string strSql;

            // For example, "USP_WS_SUPPORT" gives "exec USP_WS_SUPPORT @sXml", so the procedure
            // receives the XML as its first positional argument through a parameter rather than
            // spliced into the text.
            strSql = "exec " + sProc + " @sXml";

            try
            {
                using (SqlConnection con = new SqlConnection(sCon))
                {
                    SqlCommand cmd = new SqlCommand(strSql, con);
                    // A null input is sent as an empty string, so the parameter always carries a
                    // value.
                    cmd.Parameters.AddWithValue("@sXml", sXml ?? string.Empty);
                    // Allows the procedure up to 240 seconds instead of the 30-second default.
                    cmd.CommandTimeout = 240;
                    con.Open();
                    // ExecuteScalar yields the first column of the first row; when the procedure
                    // returns no rows it yields null, ToString throws, and the catch below returns
                    // that exception's message.
                    string strRetorno = cmd.ExecuteScalar().ToString();
                    return strRetorno;
                }
            }

            catch (Exception ex)
            {
                // Any failure comes back as plain message text in the same string the procedure's
                // output would use.
                return ex.Message;
            }
        }
        //return string dataset
        public static DataSet SqlConsultaDs(string strQuery, string sCon)
        {
            // Created before the try so the catch can still return it, empty or partly filled.
            DataSet ds = new DataSet();
            try
            {
                using (SqlConnection con = new SqlConnection(sCon))
                {
                    using (SqlDataAdapter adp = new SqlDataAdapter(strQuery, con))
                    {

                        adp.SelectCommand.Connection.Open();
                        adp.Fill(ds, "ConsultaDs");
                        adp.SelectCommand.Connection.Close();


                        return ds;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.Write("Erro: " + ex.Message);
                return ds;
            }
        }
        //return string datatable
        public static DataTable SqlConsultaDt(string strQuery, string sCon)
        {
            using (System.Data.DataTable dt = new System.Data.DataTable())
            {
                // The adapter gets the connection string and opens and closes its own connection
                // inside Fill; there is no try here, so errors reach the caller.
                using (var da = new System.Data.SqlClient.SqlDataAdapter(strQuery,sCon))
                {
                    da.Fill(dt);
                    return dt;
                }
            }
        }
        //return string dataset structire
        public static DataSet SqlConsultaDsStruct(string strQuery, string sCon)
        {
            string strTmpTb;
            
            DataSet ds = new DataSet();

            // A new name for each call, so calls at the same time on one database do not share a table.
            strTmpTb = "Tmp" + Guid.NewGuid().ToString("N");

            // Takes the text between the first "select " and the first "from" after it, in any case.
            string strCampos = getBetween(strQuery,"select ", "from");

            // The "into" goes after the column list that follows the first "select " only.
            string strQueryInto = strQuery.Insert(strQuery.IndexOf("select ", StringComparison.OrdinalIgnoreCase) + "select ".Length + strCampos.Length, " into " + strTmpTb + " ");
            // The metadata columns are read by position in SqlConsultaDbf: 1 is the column name, 2
            // the type, 3 the character length.
            string strQueryStruct = "select table_name, COLUMN_NAME, DATA_TYPE, CHARACTER_MAXIMUM_LENGTH, NUMERIC_PRECISION, NUMERIC_SCALE "
                + "from information_schema.columns where TABLE_NAME in ('" + strTmpTb + "')";

            // For "select a, b from T" this gives "select a, b  into TmpX from T; <metadata
            // query>; select * from TmpX; Drop Table TmpX;". SELECT INTO and DROP return no result
            // set, so the metadata becomes Tables[0] and the rows Tables[1].
            strQueryInto = strQueryInto + "; " + strQueryStruct + "; " + "select * from " + strTmpTb + "; Drop Table " + strTmpTb + ";";

            try
            {
                using (SqlConnection con = new SqlConnection(sCon))
                {
                    using (SqlDataAdapter adp = new SqlDataAdapter(strQueryInto, con))
                    {

                        adp.SelectCommand.Connection.Open();
                        // With no table name given, Fill names the result tables Table and Table1
                        // in batch order.
                        adp.Fill(ds);
                        adp.SelectCommand.Connection.Close();

                        return ds;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.Write("Erro: " + ex.Message);
                return ds;
            }
        }
        //return Dbf and return full name Dbf
        public static string SqlConsultaDbf(string strQuery, string sCon)
        {
            DataSet dsConsulta = new DataSet();

            // Relies on the two result sets from SqlConsultaDsStruct: column metadata at index 0
            // and data rows at index 1.
            dsConsulta = SqlConsultaDsStruct(strQuery,sCon);
            
            ArrayList aCampos = new ArrayList();

            string sNomeDBF;
            // The file name is fixed, so every call writes c:\temp\tmp.dbf, and the existing file
            // is deleted first so create table can run.
            sNomeDBF = "tmp";

            if (System.IO.File.Exists(@"c:\temp\" + sNomeDBF + ".dbf"))
            { 
                System.IO.File.Delete(@"c:\temp\" + sNomeDBF + ".dbf");
            }

            string strCriaBase;
            
            strCriaBase = "create table " + sNomeDBF + " (";

            foreach (DataRow dr in dsConsulta.Tables[0].Rows)
            {
                string strCampo = dr[1].ToString();
                string strTipo = dr[2].ToString();
                // For example, varchar or char with length 40 becomes varchar(40), smallint
                // becomes int, and bit becomes varchar(10); any type not listed, such as nvarchar,
                // keeps its SQL Server name unchanged.
                switch (strTipo)
                {
                    case "varchar":
                        strTipo = "varchar(" + dr[3].ToString() + ")";
                        break;
                    case "char":
                        strTipo = "varchar(" + dr[3].ToString() + ")";
                        break;
                    case "int":
                        strTipo = "int";
                        break;
                    case "numeric":
                        strTipo = "Double";
                        break;
                    case "smallint" :
                        strTipo = "int";
                        break;
                    case "datetime":
                        strTipo = "TimeStamp";
                        break;
                    case "bit":
                        strTipo = "varchar(10)";
                        break;
                }
                //Montando tipo da base
                strCriaBase = strCriaBase + "[" + strCampo + "] " + strTipo + ",";

                // Keeps column names in metadata order so each insert lists its values in the same
                // order as the create table columns.
                aCampos.Add(strCampo);
            }
            // Removes the trailing comma, giving for example "create table tmp ([a] varchar(5),[b]
            // int)".
            strCriaBase = strCriaBase.Substring(0, strCriaBase.Length-1) + ")";

   
            OleDbConnection myOleDbConnection;
            OleDbCommand myOleDbCommand;

            // The dBASE data source is the folder itself; each table in it is a .dbf file, so
            // table "tmp" becomes C:\Temp\tmp.dbf.
            myOleDbConnection = new OleDbConnection(GetConnection(@"C:\Temp"));
            myOleDbCommand = new OleDbCommand();
            myOleDbCommand.Connection = myOleDbConnection;
            myOleDbConnection.Open();

            //Criar a base
            myOleDbCommand.CommandText = strCriaBase;
            myOleDbCommand.ExecuteNonQuery();

            //Criar dados
            foreach (DataRow dr in dsConsulta.Tables[1].Rows)
            {
                string strInsereBase;
                strInsereBase = "insert into " + sNomeDBF + " values(";
                for (int i = 0; i < aCampos.Count; i++)
                {
                        // A NULL is written as null; every other value as a quoted literal whatever
                        // its column type, so the Jet provider has to convert it; quotes are doubled first.
                        strInsereBase = strInsereBase + (dr.IsNull(aCampos[i].ToString()) ? "null," : "'" + ReplaceEscape(dr[aCampos[i].ToString()].ToString()) + "',");
                }
                // Removes the trailing comma after the last value before closing the list.
                strInsereBase = strInsereBase.Substring(0, strInsereBase.Length - 1) + ")";

                myOleDbCommand.CommandText = strInsereBase;
                myOleDbCommand.ExecuteNonQuery();

            };
            myOleDbConnection.Close();

            return @"c:\temp\" + sNomeDBF + ".dbf";

        }
        private static string GetConnection(string path)
        {
            // The Jet 4.0 provider reads the folder in path as dBASE IV tables.
            return @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" +  path + ";Extended Properties=dBASE IV;";
        }
        //Duplica aspas simples
        public static string ReplaceEscape(string str)
        {
           // Doubles each single quote so the text can sit inside a quoted SQL literal: O'Neil
           // becomes O''Neil.
           str = str.Replace("'", "''");


            return str;
        }
        //Retorna valor entre  strSource
        public static string getBetween(string strSource, string strStart, string strEnd)
        {
            // Both markers must appear somewhere in the text, matched ignoring case; otherwise the
            // result is empty.
            if (strSource.IndexOf(strStart, StringComparison.OrdinalIgnoreCase) >= 0 && strSource.IndexOf(strEnd, StringComparison.OrdinalIgnoreCase) >= 0)
            {
                int iStart = strSource.IndexOf(strStart, 0, StringComparison.OrdinalIgnoreCase) + strStart.Length;
                // The end marker is searched from just past the start marker, so for "select a, b
                // from T" iStart is 7, iEnd is 12 and the result is "a, b ".
                int iEnd = strSource.IndexOf(strEnd, iStart, StringComparison.OrdinalIgnoreCase);
                return strSource.Substring(iStart, iEnd - iStart);
            }
            return "";
        }
    }
}
