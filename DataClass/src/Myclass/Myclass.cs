/*
 * Runs SQL against one OLE DB database. Each call opens its own connection through Open and closes
 * it before returning. No method lets an exception escape: boolConnect gives false, getsqldata
 * gives an empty string, getsqlcom gives 0, and getListString gives the rows gathered before the
 * failure. A caller therefore cannot tell an empty result from a failed query.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;

namespace DataClass
{
    /// <summary>
    /// The maker's central database (AccessToken, 软件版本管理, info_management, LogFile).
    /// LogHelper calls this class, so it shows no dialog and calls no LogHelper.
    /// </summary>
    public class Myclass
    {
        /// <summary>
        /// Open reads this on every call, so assigning it redirects all later queries.
        /// </summary>
        public static string ConnectionString = "Provider=sqloledb;Data Source=203.0.113.10,1433;Database=DbNetExamSytem_new;User id=sa;PWD=DB_PASSWORD";

        private static OleDbConnection Open()
        {
            OleDbConnection con = new OleDbConnection(ConnectionString);
            try
            {
                con.Open();
                return con;
            }
            catch
            {
                // Releases the unopened connection before rethrowing, so a caller that catches the
                // failure leaves no connection behind.
                con.Dispose();
                throw;
            }
        }

        public static bool boolConnect()
        {
            try
            {
                // Success means only that a connection could be opened; it is closed at once.
                Open().Dispose();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The first value of the query as text, "" when there is none.
        /// </summary>
        public string getsqldata(string sql)
        {
            try
            {
                using (OleDbConnection con = Open())
                using (OleDbCommand com = new OleDbCommand(sql, con))
                {
                    object o = com.ExecuteScalar();
                    // A query with no rows gives null here, and a NULL value gives DBNull, whose
                    // text is also empty.
                    return o == null ? "" : o.ToString();
                }
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Runs the statement with positional parameters, as MyModule does; 0 on failure.
        /// </summary>
        public int getsqlcom(string sql, object[] pram)
        {
            try
            {
                using (OleDbConnection con = Open())
                using (OleDbCommand com = new OleDbCommand(sql, con))
                {
                    // The names run @0, @1 and so on, but OLE DB binds by position to each ?
                    // marker, so the array order must match the statement. A null array runs the
                    // statement without parameters.
                    for (int i = 0; pram != null && i < pram.Length; i++)
                        com.Parameters.Add(new OleDbParameter("@" + i.ToString(), pram[i]));
                    return com.ExecuteNonQuery();
                }
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public List<string> getListString(string sql, string field)
        {
            List<string> list = new List<string>();
            try
            {
                using (OleDbConnection con = Open())
                {
                    DataSet ds = new DataSet();
                    new OleDbDataAdapter(sql, con).Fill(ds);
                    // Only the first result set is read; a missing field throws mid-loop and keeps
                    // the earlier rows.
                    foreach (DataRow row in ds.Tables[0].Rows)
                        list.Add(row[field].ToString());
                }
            }
            catch (Exception)
            {
            }
            return list;
        }
    }
}
