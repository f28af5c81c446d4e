/*
 * Wraps OLE DB access for the application and builds image collections and QR images on top of it.
 * MyModule picks a connection string from its constructor or from the static override set through
 * m_str_sqlcon. Each of its query methods opens the static My_con through getcon, runs its command
 * and closes it through con_close, so one connection reference is shared by all instances and is
 * not kept open between calls. Errors are logged through LogHelper, often also shown through
 * DialogUtil, and then turned into a default result such as null, 0, an empty string or a partial
 * list. MakeImageList and MyImageList read picture blobs through MyModule.getDataTable into
 * collections. MakeQRClass requests a QR ticket over HTTP, saves the picture beside the executable
 * and returns it, or returns a bundled resource on any failure.
 */
namespace DataClass
{
    using DataClass.Utils;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.OleDb;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Security.Cryptography;
    using System.Web.Script.Serialization;
    using System.Windows.Forms;

    public class MyModule
    {
        public static Form MainForm;

        public static string softversion;

        public static DataTable datatable;

        /// <summary>
        /// Shared by every MyModule instance: getcon replaces this reference on each call and
        /// con_close closes whatever it currently holds.
        /// </summary>
        public static OleDbConnection My_con;
        /// <summary>
        /// Per-instance connection string set by a constructor; getcon uses it only while the
        /// static str_sqlcon is empty.
        /// </summary>
        private string M_str_sqlcon;

        public static string UpdateUrl;
        public static string DownLoadUrl = "";

        /// <summary>
        /// The server that boolnet pings and DealHtml.DownImage downloads pictures from.
        /// </summary>
        public static string ServerAddress = "203.0.113.10";

        /// <summary>
        /// Static override written only through the m_str_sqlcon setter; once it is non-empty, it
        /// takes precedence over every instance's M_str_sqlcon.
        /// </summary>
        private static string str_sqlcon;

        public List<string> TxList = new List<string> { "单选题", "多选题", "判断题", "填空题", "简答题", "分析题" };

        public static string name_rj;

        public static string Mean_SQL = "";
        public static string Mean_Table = "";
        public static string Mean_Field = "";

        public static string timuneirong;

        public static string daanneirong;

        public static string tixing;

        public static string User_ID = "";

        public static string ShiJuan_id = "";

        public static string User_Name = "";

        /// <summary>
        /// Counts GenerateCheckCode calls on this instance.
        /// </summary>
        private int rep = 0;



        /// <summary>
        /// Targets the Jet 4.0 OLE DB provider with a password-protected database file in the
        /// application's startup folder.
        /// </summary>
        public MyModule()
        {
            if (string.IsNullOrEmpty(M_str_sqlcon))
            {
                M_str_sqlcon = "provider=microsoft.jet.oledb.4.0; Data Source=" + Application.StartupPath + "/info.exe;Persist Security Info=False;Jet OLEDB:Database Password=ACCESS_DB_PASSWORD;";
            }
        }

        /// <summary>
        /// An empty argument selects the default server database, the marker value compared below
        /// selects a second database on the same server, and any other value is used as the
        /// connection string itself.
        /// </summary>
        public MyModule(string str_sqlcon)
        {
            if (string.IsNullOrEmpty(str_sqlcon))
            {
                M_str_sqlcon = "Provider=sqloledb;Data Source=203.0.113.10,1433;Database=DbNetExamSytem_new;User id=sa;PWD=DB_PASSWORD";
            }
            else if (str_sqlcon == "组卷")
            {
                M_str_sqlcon = "Provider=sqloledb;Data Source=203.0.113.10,1433;Database=DbZujuansystem;User id=sa;PWD=DB_PASSWORD";
            }
            else M_str_sqlcon = str_sqlcon;
        }

        /// <summary>
        /// Write-only; an empty value resets the override to the default server string rather than
        /// clearing it, so after the first assignment getcon never falls back to an instance's
        /// M_str_sqlcon again.
        /// </summary>
        public static string m_str_sqlcon
        {
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    str_sqlcon = "Provider=sqloledb;Data Source=203.0.113.10,1433;Database=DbNetExamSytem_new;User id=sa;PWD=DB_PASSWORD";
                }
                else str_sqlcon = value;
            }
        }

        /// <summary>
        /// Builds a random code of codeCount characters, each an ASCII digit or an uppercase
        /// letter; a codeCount of 0 or less returns an empty string.
        /// </summary>
        public string GenerateCheckCode(int codeCount) {

            string str = string.Empty;

            this.rep++;

            // A cryptographic generator fills four fresh bytes for every character.
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                byte[] bytes = new byte[4];

                for (int i = 0; i < codeCount; i++)
                {
                    random.GetBytes(bytes);
                    // Clearing the sign bit keeps num2 non-negative, so both modulo results below
                    // stay in range.
                    int num2 = BitConverter.ToInt32(bytes, 0) & int.MaxValue;
                    char ch;
                    // The parity of num2 picks the character class, so digits and letters each
                    // come up about half the time.
                    if ((num2 % 2) == 0)
                    {
                        // Even case: for num2 = 24, 24 / 2 = 12, 12 % 10 = 2, giving '2'.
                        ch = (char)(0x30 + ((ushort)(num2 / 2 % 10)));
                    }
                    else
                    {
                        // Odd case: for num2 = 7, 7 / 2 = 3, 3 % 26 = 3, giving 'D'.
                        ch = (char)(0x41 + ((ushort)(num2 / 2 % 0x1a)));
                    }
                    str = str + ch.ToString();
                }
            }
            return str;
        }

        /// <summary>
        /// 获取数据库连接
        /// </summary>
        /// <returns></returns>
        public OleDbConnection getcon()
        {

            // The static override wins when it is set; otherwise this instance's constructor
            // string is used.
            string ConStr = string.IsNullOrEmpty(str_sqlcon) ? M_str_sqlcon : str_sqlcon;

            try
            {

                // My_con is assigned before Open, so after an Open failure it still refers to the
                // unopened connection.
                My_con = new OleDbConnection(ConStr);

                My_con.Open();

                return My_con;

            }
            catch (Exception ex)
            {

                // Failure is shown, logged and reported as null, so callers that go on to use
                // My_con meet an unopened connection.
                DialogUtil.Tip(ex);
                LogHelper.AppendLog(ex);

                return null;

            }

        }

        /// <summary>
        /// 关闭数据连接
        /// </summary>
        public void con_close()
        {
            // Closes and disposes only an open connection, so the repeated calls in several
            // methods' finally blocks do nothing after the first.
            if (My_con.State == ConnectionState.Open)
            {
                My_con.Close();
                My_con.Dispose();
            }

        }


        /// <summary>
        /// Returns the raw scalar, or null if opening or executing fails; the connection is closed
        /// in every case.
        /// </summary>
        public object getnumsql(string Sqlstr)
        {
            
            try
            {
                getcon();
                OleDbCommand OleDbcom = new OleDbCommand(Sqlstr, My_con);
                // An aggregate such as max over an empty table yields DBNull.Value here, not null,
                // and callers must handle both.
                object num = OleDbcom.ExecuteScalar();
                OleDbcom.Dispose();
                return num;
            }
            catch (Exception ex)
            {
                LogHelper.AppendLog(ex,Sqlstr);
                return null;
            }
            finally
            {
                this.con_close();
            }
        }

        /// <summary>
        /// Asks the provider's column schema, restricted by catalog, schema, table and column,
        /// where null means any; a matching row means the field exists, and a failure returns
        /// false.
        /// </summary>
        public bool checkField(string sTblName, string sFldName)
        {
            bool b = false;
            try
            {
                getcon();
                DataTable columns = My_con.GetOleDbSchemaTable(OleDbSchemaGuid.Columns, new object[] { null, null, sTblName, sFldName });
                b = columns.Rows.Count != 0;
            }
            catch (Exception ex)
            {
                DialogUtil.Tip(ex);
                LogHelper.AppendLog(ex,"表名"+sTblName+"字段名:"+sFldName);
            }
            finally
            {
                this.con_close();
            }
            return b;

        }

        /// <summary>
        /// Returns the scalar as an int, and 0 when it is null, not parsable as an int, or the
        /// query fails.
        /// </summary>
        public int getintsql(string Sqlstr) {
            try
            {
                int num = 0;
                getcon();
                OleDbCommand OleDbcom = new OleDbCommand(Sqlstr, My_con);
                object o = OleDbcom.ExecuteScalar();
                OleDbcom.Dispose();
                // TryParse on the text form: "12" gives 12, while "3.5" or a DBNull (empty text)
                // leaves num at 0.
                if (o != null)
                    int.TryParse(o.ToString(), out num);
                return num;
            }
            catch (Exception ex)
            {
                LogHelper.AppendLog(ex, Sqlstr);
                return 0;
            }
            finally
            {
                this.con_close();
            }
        
        }

        /// <summary>
        /// Same result as getintsql, exposed as an out overload.
        /// </summary>
        public void getnumsql(string Sqlstr, out int shuzhi)
        {
            shuzhi = getintsql(Sqlstr);
        }

        /// <summary>
        /// Yields false on failure or when the scalar's text is not "True" or "False" in any case;
        /// a numeric 1 gives "1" and therefore false.
        /// </summary>
        public void getnumsql(string Sqlstr, out bool tureoffalse)
        {
            try
            {
                tureoffalse = false;
                getcon();
                OleDbCommand OleDbcom = new OleDbCommand(Sqlstr, My_con);
                object o = OleDbcom.ExecuteScalar();
                OleDbcom.Dispose();
                con_close();
                if (o != null)
                    bool.TryParse(o.ToString(), out tureoffalse);
            }
            catch (Exception ex)
            {
                LogHelper.AppendLog(ex, Sqlstr);
                tureoffalse = false;
            }
            finally
            {
                // Closing again here does nothing if the early close above already ran.
                this.con_close();
            }
        }
        /// <summary>
        /// Yields 0 on failure, null, DBNull or text that double.TryParse rejects under the current
        /// culture.
        /// </summary>
        public void getnumsql(string Sqlstr, out double dounum)
        {

            try
            {
                dounum = 0;
                getcon();
                OleDbCommand OleDbcom = new OleDbCommand(Sqlstr, My_con);
                object o = OleDbcom.ExecuteScalar();
                OleDbcom.Dispose();
                if (o != null)
                    double.TryParse(o.ToString(), out dounum);
            }
            catch (Exception ex)
            {
                LogHelper.AppendLog(ex, Sqlstr);
                dounum = 0;
            }
            finally
            {
                this.con_close();
            }
        }

        /// <summary>
        /// Yields "" on failure or null; a DBNull also becomes "" because its ToString is empty.
        /// </summary>
        public void getnumsql(string Sqlstr, out string str)
        {

            try
            {
                str = "";
                getcon();
                OleDbCommand OleDbcom = new OleDbCommand(Sqlstr, My_con);
                object o = OleDbcom.ExecuteScalar();
                OleDbcom.Dispose();
                con_close();
                if (o != null)
                    str = o.ToString();
            }
            catch (Exception ex)
            {
                LogHelper.AppendLog(ex, Sqlstr);
                str = "";
            }
            finally
            {
                this.con_close();
            }

        }
        public int GetInsertId(string SQLstr, params object[] pram)
        {

            try
            {

                getcon();


                OleDbCommand oledbcom = new OleDbCommand(SQLstr, My_con);

                int num;


                if (pram != null && pram.Length != 0)
                {
                    for (int i = 0; i < pram.Length; i++)
                    {
                        // OleDbCommand binds parameters by position, not by these names, so pram
                        // must follow the order of the placeholders in SQLstr.
                        OleDbParameter op = new OleDbParameter("@" + i.ToString(), pram[i]);

                        oledbcom.Parameters.Add(op);
                    }
                }


                oledbcom.ExecuteNonQuery();

                // Reuses the same command, and so the same connection, because @@IDENTITY is
                // scoped to the connection that made the insert.
                oledbcom.CommandText = " SELECT @@IDENTITY as newid";

                // When there is no identity the scalar is DBNull, its text is empty, and num stays
                // 0.
                int.TryParse(oledbcom.ExecuteScalar().ToString(), out num);

                oledbcom.Dispose();


                return num;

            }
            catch (Exception ex)
            {
                DialogUtil.Tip(ex);
                LogHelper.AppendLog(ex, SQLstr);

                return 0;
            }
            finally
            {
                this.con_close();
            }

        }

        /// <summary>
        /// Uses 0 as the value for an empty or unreadable maximum.
        /// </summary>
        public long GetID(string TableName, string ID)
        {

            return GetID(TableName, ID, 0);

        }

        /// <summary>
        /// Returns one more than the current maximum of column ID, e.g. a max of 41 gives 42; on
        /// failure, DBNull or non-integer text it returns nullnum.
        /// </summary>
        public long GetID(string TableName, string ID, long nullnum)
        {


            // Table and column names are concatenated into the SQL as given.
            object o = getnumsql("select max(" + ID + ") from " + TableName);

            // o is null only when getnumsql failed; an empty table gives DBNull, whose empty text
            // fails the parse below and also returns nullnum.
            if (o == null)
                return nullnum;
            else
            {
                long num;
                if (long.TryParse(o.ToString(), out num))
                    return num += 1;
                else


                    return nullnum;

            }

        }


        /// <summary>
        /// Runs a non-query and returns the affected row count, or 0 on any failure after showing
        /// and logging it.
        /// </summary>
        public int getsqlcom(string SQLstr, params object[] pram)
        {

            int i = 0;

            try
            {


                getcon();


                OleDbCommand oledbcom = new OleDbCommand(SQLstr, My_con);

                if (pram != null && pram.Length != 0)
                {
                    for (i = 0; i < pram.Length; i++)
                    {
                        OleDbParameter op = new OleDbParameter("@" + i.ToString(), pram[i]);

                        oledbcom.Parameters.Add(op);
                    }
                }

                // i is reused: it held the parameter index and now takes the row count.
                i = oledbcom.ExecuteNonQuery();

                oledbcom.Dispose();

                return i;

            }
            catch (Exception ex)
            {
                DialogUtil.Tip(ex);
                LogHelper.AppendLog(ex, SQLstr);

                return 0;
            }
            finally
            {
                this.con_close();
            }


        }

        /// <summary>
        /// transaction  获取结果集
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public List<object> getobjectsqlcom(List<SqlStrParameter> list)
        {
            // Runs each SqlStrParameter in its own transaction on one connection and collects its
            // scalar; failures are logged, not shown.
            List<object> l=new List<object>();
            try
            {
                getcon();

                if (list != null && list.Count > 0)
                {
                    foreach (SqlStrParameter item in list)
                    {
                        // A separate transaction per item means one failing statement rolls back
                        // only itself, and earlier items stay committed.
                        OleDbTransaction OleTrans = My_con.BeginTransaction();

                        OleDbCommand oledbcom = new OleDbCommand(item.strsql, My_con, OleTrans);
                        try
                        {
                            if (item.pram != null && item.pram.Length != 0)
                            {
                                for (int i = 0; i < item.pram.Length; i++)
                                {
                                    object temp;
                                    // Null arguments are sent as empty strings, not as database
                                    // nulls.
                                    if (item.pram[i] == null)
                                        temp = "";
                                    else
                                        temp=item.pram[i];

                                    OleDbParameter op = new OleDbParameter("@" + i.ToString(),temp );

                                    oledbcom.Parameters.Add(op);
                                }
                            }
                            // The scalar is added before commit but only when ExecuteScalar
                            // succeeds, so failed items are skipped and the list can be shorter
                            // than the input, with indexes that no longer line up.
                            l.Add( oledbcom.ExecuteScalar());
                            OleTrans.Commit();
                        }
                        catch (Exception e1)
                        {
                            OleTrans.Rollback();
                            LogHelper.AppendLog(e1, item.strsql);
                        }
                        finally
                        {
                            OleTrans.Dispose();
                            oledbcom.Dispose();
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                LogHelper.AppendLog(ex);
            }
            finally
            {
                con_close();
            }
            return l;
        
        
        }
        /// <summary>
        /// transaction  获取结果集
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public List<int> getsqlcom(List<SqlStrParameter> list)
        {
            // Like getobjectsqlcom, but runs each item as an insert and collects its new identity
            // inside that item's transaction.
            List<int> l = new List<int>();
            try
            {
                getcon();

                if (list != null && list.Count > 0)
                {
                    foreach (SqlStrParameter item in list)
                    {
                        OleDbTransaction OleTrans = My_con.BeginTransaction();

                        OleDbCommand oledbcom = new OleDbCommand(item.strsql, My_con, OleTrans);
                        try
                        {
                            if (item.pram != null && item.pram.Length != 0)
                            {
                                for (int i = 0; i < item.pram.Length; i++)
                                {
                                    object temp;
                                    if (item.pram[i] == null)
                                        temp = "";
                                    else
                                        temp = item.pram[i];

                                    OleDbParameter op = new OleDbParameter("@" + i.ToString(), temp);

                                    oledbcom.Parameters.Add(op);
                                }
                            }
                            oledbcom.ExecuteNonQuery();
                            // Reading @@IDENTITY before the commit keeps it on the same connection
                            // and transaction as the insert.
                            oledbcom.CommandText = " SELECT @@IDENTITY as newid";

                            object objid = oledbcom.ExecuteScalar();
                            int newid;
                            // A null or non-integer identity yields 0, which is still added once
                            // the commit succeeds.
                            int.TryParse(objid == null ? null : objid.ToString(), out newid);
                            OleTrans.Commit();

                            l.Add(newid);
                        }
                        catch (Exception e1)
                        {
                            // A failed item is rolled back and leaves no entry in the result list.
                            OleTrans.Rollback();
                            LogHelper.AppendLog(e1, item.strsql);
                        }
                        finally
                        {
                            OleTrans.Dispose();
                            oledbcom.Dispose();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.AppendLog(ex);
            }
            finally
            {
                con_close();
            }
            return l;
        }

        /// <summary>
        /// Each SqlObject groups statements that commit or roll back together; there is no outer
        /// try, so exceptions outside the per-group block reach the caller.
        /// </summary>
        public void getsqlcom(List<SqlObject> list)
        {

            getcon();

            if (list != null && list.Count > 0)
            {
                foreach (SqlObject item in list)
                {
                    OleDbTransaction OleTrans = My_con.BeginTransaction();
                    try {

                        foreach (SqlStrParameter sitem in item.sqlstrparameterlist)
                        {
                            OleDbCommand oledbcom = new OleDbCommand(sitem.strsql, My_con, OleTrans);

                            if (sitem.pram != null && sitem.pram.Length != 0)
                            {
                                for (int i = 0; i < sitem.pram.Length; i++)
                                {
                                    OleDbParameter op = new OleDbParameter("@" + i.ToString(), sitem.pram[i]);

                                    oledbcom.Parameters.Add(op);
                                }
                            }

                            oledbcom.ExecuteNonQuery();
                        }

                        // All statements of one group must succeed before this commit; the first
                        // failure jumps to the rollback and skips the rest of that group.
                        OleTrans.Commit();
                    }
                    catch (Exception e1)
                    {
                        OleTrans.Rollback();
                        LogHelper.AppendLog(e1);
                    }
                    finally {
                        OleTrans.Dispose();
                    }
                }
            }

            con_close();

       
        }

        /// <summary>
        /// Runs every string in one transaction, so either all statements commit or all roll back;
        /// failures are logged and not rethrown.
        /// </summary>
        public void getsqlcom(List<string> list)
        {

            getcon();

            if (list != null && list.Count > 0)
            {

                OleDbTransaction OleTrans = My_con.BeginTransaction();
                
                try {

                    foreach (string item in list)
                    {
                        OleDbCommand oledbcom = new OleDbCommand(item, My_con, OleTrans);

                        oledbcom.ExecuteNonQuery();
                    }

                    OleTrans.Commit();
                }
                catch (Exception e1)
                {
                    OleTrans.Rollback();
                    LogHelper.AppendLog(e1);
                }
                finally {
                    // The connection is closed before the transaction object is disposed; the
                    // close after this block then finds it already closed.
                    con_close();
                    OleTrans.Dispose();
                }
            }

            con_close();	
        }

        public List<string> getListString(string SQLstr, string filedName)
        {

            try
            {

                getcon();
                // Fills the query result and returns one column as strings; failure is shown,
                // logged and returned as null.
                OleDbDataAdapter oleda = new OleDbDataAdapter(SQLstr, My_con);
                DataSet ds = new DataSet();
                oleda.Fill(ds);

                // Field<string> maps DBNull to null and throws for a non-string column, which ends
                // up as a null result.
                return GetColumnValues<string>(ds.Tables[0], filedName);

            }
            catch (Exception ex)
            {
                DialogUtil.Tip(ex);
                LogHelper.AppendLog(ex, SQLstr + Environment.NewLine + filedName);
                return null;
            }
            finally
            {
                this.con_close();
            }

        }

        public  List<T> GetColumnValues<T>(DataTable dtSource, string filedName)
        {

            // Projects column filedName of every row in order; Field<T> throws if the column is
            // missing or cannot be cast to T.
            return ((from r in dtSource.AsEnumerable() select r.Field<T>(filedName)).ToList());

        }

        /// <summary>
        /// 得到个DataTable
        /// </summary>
        /// <param name="SQLstr"></param>
        /// <returns></returns>
        public DataTable getDataTable(string SQLstr)
        {

            // Returns the first result table, or null after showing and logging a failure; an
            // empty result still returns an empty table.
            try
            {
                getcon();
                OleDbDataAdapter oleda = new OleDbDataAdapter(SQLstr, My_con);
                DataSet ds = new DataSet();
                oleda.Fill(ds);

                return ds.Tables[0];
            }
            catch (Exception ex)
            {
                DialogUtil.Tip(ex);
                LogHelper.AppendLog(ex, SQLstr);
                return null;
            }
            finally
            {
                this.con_close();
            }
            
        }

        public List<DataTable> getDataTable(List<string> list)
        {
            // Runs all queries inside one transaction and returns one table per query in input
            // order.
            getcon();


            List<DataTable> l = new List<DataTable>();
            if (list != null && list.Count > 0)
            {
                OleDbTransaction OleTrans = My_con.BeginTransaction();

                try
                {

                    foreach (string item in list)
                    {

                        OleDbDataAdapter oleda = new OleDbDataAdapter(item, My_con);
                        // While a local transaction is pending, OleDb requires every command on
                        // the connection to carry it, so the adapter's select command is attached.
                        oleda.SelectCommand.Transaction = OleTrans;
                        DataSet ds = new DataSet();
                        oleda.Fill(ds);
                        l.Add(ds.Tables[0]);
                    }

                    OleTrans.Commit();
                }
                catch (Exception e1)
                {
                    // On a failure the tables filled so far stay in the list and later queries are
                    // skipped, so a shorter list is returned.
                    OleTrans.Rollback();
                    LogHelper.AppendLog(e1);
                }
                finally
                {
                    con_close();
                    OleTrans.Dispose();
                }
            }

            con_close();	
            return l;
        }
        /// <summary>
        /// 创建数据表
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="dic"></param>
        public void CreateTable(string dt, Dictionary<string, string> dic)
        {

            // Every table gets an auto-increment ID primary key; for dic {Name: "varchar(50)",
            // Age: "int"} the SQL is "create table T(ID int identity(1,1) primary key ,Name
            // varchar(50),Age int)".
            string sqlzd = "ID int identity(1,1) primary key ";


            // Copying the keys once gives index access; column order follows the dictionary's key
            // order.
            List<string> ls = new List<string>(dic.Keys);

            for (int i = 0; i < dic.Count; i++)
            {

                sqlzd += "," + ls[i] + " " + dic[ls[i]];

            }

            string createtable = "create table " + dt + "(" + sqlzd + ")";

            // With no extra arguments this resolves to the params overload, which runs the
            // statement as a single non-query.
            getsqlcom(createtable);


        }
        /// <summary>
        /// Returns the first row of the result, or null when there are no rows or the query fails;
        /// failures are only logged here.
        /// </summary>
        public DataRow getDataRow(string SQLstr)
        {

            try
            {

                getcon();
                OleDbDataAdapter oleda = new OleDbDataAdapter(SQLstr, My_con);
                DataSet ds = new DataSet();
                oleda.Fill(ds);

                if (ds.Tables[0].Rows.Count > 0)
                    return ds.Tables[0].Rows[0];
                else
                    return null;
            }
            catch (Exception ex)
            {
                LogHelper.AppendLog(ex, SQLstr);
                return null;
            }
            finally
            {
                this.con_close();
            }

        }


        /// <summary>
        /// Fills the combo box with the column's non-empty values and selects the first value.
        /// </summary>
        public void KemuInfo(ComboBox cobox, string SQLstr, string filedName)
        {
            try
            {


                // Clearing first means a failed load leaves the box empty.
                cobox.Items.Clear();
                List<string> ds = getListString(SQLstr, filedName);

                if (ds != null && ds.Count > 0)
                {

                    // Null and empty values are skipped.
                    for (int i = 0; i < ds.Count; i++)
                        if (!string.IsNullOrEmpty(ds[i]))
                            cobox.Items.Add(ds[i]);

                    // The first value is taken from the unfiltered list, so it is used even when
                    // it was skipped above.
                    cobox.Text = ds[0];

                }
            }
            catch (Exception ex)
            {

                DialogUtil.Tip(ex);

                LogHelper.AppendLog(ex, cobox.Name + Environment.NewLine + SQLstr + Environment.NewLine + filedName);
            }
            finally
            {
                // getListString already closed the connection, so this call does nothing.
                con_close();
            }

        }

        /// <summary>
        /// 压缩Access数据库
        /// </summary>
        /// <param name="MdbName">压缩文件名</param>
        public void CompactAccessDB(string strMdbName)
        {
            //临时文件
            string strfilepath = Application.StartupPath + "\\Temp.mdb";
            //创建引擎
            object objJetEng = Activator.CreateInstance(Type.GetTypeFromProgID("JRO.JetEngine"));
            // Compacts the database behind this instance's connection string into Temp.mdb in the
            // startup folder, then deletes strMdbName and moves the temporary file into its place;
            // the deleted file is taken from strMdbName, not from the connection string, so
            // callers must pass the same file.
            object[] objParames = new object[] { M_str_sqlcon, String.Format("Provider=Microsoft.Jet.OLEDB.4.0;Data Source={0};Jet OLEDB:Engine Type=5", strfilepath) };
            //压缩数据库
            objJetEng.GetType().InvokeMember("CompactDatabase", System.Reflection.BindingFlags.InvokeMethod, null, objJetEng, objParames);
            //删除原文件
            File.Delete(strMdbName);
            //将临时文件改成原文件名
            File.Move(strfilepath, strMdbName);
            //释放资源
            Marshal.ReleaseComObject(objJetEng);
            objJetEng = null;
        }


        /// <summary>
        /// 自动获得
        /// </summary>
        /// <param name="TableName"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        public string GetAutocoding(string TableName, string field)
        {

            // Codes are five-digit, zero-padded successors of the current maximum, e.g. a max of 7
            // gives "00008".
            string autocoding = "00001";

            int autoco;
            // An empty table, a non-integer maximum or a failed query all give 0 here.
            getnumsql("select max(" + field + ") from " + TableName, out autoco);

            // A maximum of 0 keeps "00001"; the format pads but never truncates, so 99999 gives
            // "100000".
            if (autoco != 0)
                autocoding = string.Format("{0:00000}", (autoco += 1));

            return autocoding;

        }

        /// <summary>
        /// 判断是否能联网
        /// </summary>
        /// <returns></returns>
        public bool boolnet()
        {
            // Reports whether one ping to ServerAddress succeeds; any exception, such as an
            // unresolvable host, counts as no network.
            try
            {
                System.Net.NetworkInformation.Ping pingSender = new System.Net.NetworkInformation.Ping();


                System.Net.NetworkInformation.PingReply reply = pingSender.Send(ServerAddress);
                return reply.Status == System.Net.NetworkInformation.IPStatus.Success;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns whether the COM class behind the Word interop Application type can be created;
        /// if it cannot, it offers to open a download page.
        /// </summary>
        public bool panduan()
        {
            bool isExist = true;

            try
            {
                // Only the success of creation matters; the created instance is not stored.
                Microsoft.Office.Interop.Word.Application WordApp = (Microsoft.Office.Interop.Word.Application)Activator.CreateInstance(Type.GetTypeFromCLSID(new System.Guid("000209FF-0000-0000-C000-000000000046")));

            }
            catch (Exception)
            {
                isExist = false;
            }
            if (!isExist)
            {

                // The page opened depends on whether the operating system is 64-bit.
                if (MessageBox.Show("您的电脑没有安装office办公软件!安装后可正常使用,是否下载安装?", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.OK)
                    if (Environment.Is64BitOperatingSystem)
                         System.Diagnostics.Process.Start(@"http://downloads.example/office/x64");
                    else
                        System.Diagnostics.Process.Start(@"http://downloads.example/office/x86");
            
            }

            // The result reflects only the creation attempt, not the user's answer to the prompt.
            return isExist;
        }
    }

    /// <summary>
    /// Caches the picture rows of one table as images keyed by their integer id.
    /// </summary>
    public class MakeImageList
    {


        /// <summary>
        /// Sorted by key, so iteration follows ascending id; it stays null until Make finds at
        /// least one row.
        /// </summary>
        public static SortedList imagelists;

        public static void Make()
        {
            try
            {


                // Only rows with id greater than 1 are loaded.
                DataTable dt = (new MyModule()).getDataTable("select 照片,id from 背景图片 where id>1 order by id");


                if (dt != null && dt.Rows.Count > 0)
                {
                    // A new list replaces the old one only when rows come back; with no rows or a
                    // failed query the previous list is kept.
                    imagelists = new SortedList();

                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        // Rows without a picture are skipped.
                        if (dt.Rows[i]["照片"] != DBNull.Value)
                        {
                            byte[] imgBytesIn1 = (byte[])dt.Rows[i]["照片"];
                            MemoryStream ms1 = new MemoryStream(imgBytesIn1);
                            // GDI+ needs the stream to remain open for the life of an image read
                            // from it, so a copy is kept, which needs no stream once it is made.
                            Image image;
                            using (Image source = Image.FromStream(ms1)) image = new Bitmap(source);
                            ms1.Close();
                            ms1.Dispose();

                            // int.Parse throws on a non-integer id and SortedList.Add throws on a
                            // duplicate key; either ends the loop, leaving a partly filled list.
                            imagelists.Add(int.Parse(dt.Rows[i]["id"].ToString()), image);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DialogUtil.Tip(ex);
                LogHelper.AppendLog(ex);
            }

        
        }

    }

    /// <summary>
    /// Creates a QR image through a remote service, stores it as a .jpg in the startup folder and
    /// returns it.
    /// </summary>
    public class MakeQRClass
    {

        /// <summary>
        /// An empty phone number selects the first request branch of the three-argument overload.
        /// </summary>
        public static System.Drawing.Image MakeQr(string softname, string orderid)
        {

            return MakeQr(softname, orderid, "");
            

        }
        public static System.Drawing.Image MakeQr(string softname, string strname, string strtel)
        {


            try
            {
                string action = "";


                // The file name depends on the branch: for softname "S" with no phone it is
                // "Stemp.jpg", and with a phone it is "temp.jpg".
                string imgname = softname + "temp";


                // The two branches build different request bodies from '|'-joined fields, each
                // starting with its own fixed leading number.
                if (string.IsNullOrEmpty(strtel))
                {
                    action = ReplyType.Message_Mould_MakeQRLIMIT("5" + "|" + softname + "|" + strname);
                }

                else
                {
                    imgname = "temp";
                    action = ReplyType.Message_Mould_MakeQR("1" + "|" + softname + "|" + strname + "|" + strtel + "|系统自动生成");               

                }


                // The access token is read from the database on every call.
                string strToken = (new Myclass()).getsqldata("select AccessToken from AccessToken");
                // Posts the request body with the token and expects a JSON reply carrying a
                // ticket.
                string resultstr = HttpService.Post(action, "https://api.weixin.qq.com/cgi-bin/qrcode/create?access_token=" + strToken, 10);


                JavaScriptSerializer jsuser = new JavaScriptSerializer();

                // The reply is mapped onto ticketdata; a missing or failed reply leads to an
                // exception and the fallback image.
                ticketdata user = jsuser.Deserialize<ticketdata>(resultstr);


                System.Net.HttpWebRequest req = (System.Net.HttpWebRequest)System.Net.HttpWebRequest.Create("https://mp.weixin.qq.com/cgi-bin/showqrcode?ticket=" + user.ticket);


                System.Net.WebResponse result = req.GetResponse();

                byte[] buffer = new byte[1024];

                // File.Create overwrites an existing file with this name.
                string FileName = Application.StartupPath + "\\" + imgname + ".jpg";

                Stream stream = CreateFile(FileName);

                Stream responseStream = result.GetResponseStream();


                int read;

                // Copies the response in 1024-byte chunks until Read returns 0.
                do
                {

                    read = responseStream.Read(buffer, 0, buffer.Length);
                    if (read > 0)
                    {
                        stream.Write(buffer, 0, read);
                    }
                } while (read > 0);
                stream.Close();
                responseStream.Close();
                stream.Dispose();
                responseStream.Dispose();
                // Read through a stream, so the image holds no lock on the file and the next call
                // can write the same name again.
                return Image.FromStream(new MemoryStream(File.ReadAllBytes(Application.StartupPath + "\\" + imgname + ".jpg")));

            }
            catch (Exception)
            {
                // Every failure, whether network, JSON or file related, returns the bundled
                // resource image instead of throwing.
                return Resource1.公众号二维码;
            }
        }

        /// <summary>
        /// Creates the folder first when missing, so File.Create does not fail on the path.
        /// </summary>
        private static FileStream CreateFile(string fileName)
        {
            string dirPath = Path.GetDirectoryName(fileName);
            if (!Directory.Exists(dirPath))
                Directory.CreateDirectory(dirPath);
            return File.Create(fileName);
        }
    }

    /// <summary>
    /// One loaded picture plus the keys of the table it came from; which keys are filled depends on
    /// tablename.
    /// </summary>
    public class ImageStrct
    {
        public System.Drawing.Image image;

        public string imageid;
        public string partname;
        public string childpartname;

        public string tablename;

    }
    /// <summary>
    /// Loads the pictures of three tables into one list of ImageStrct entries.
    /// </summary>
    public class MyImageList
    {


        public static List<ImageStrct> imageStrcts;


        /// <summary>
        /// Reads the tables in a fixed order and appends rows with a non-null picture; on an
        /// exception it returns the entries collected so far.
        /// </summary>
        public static List<ImageStrct> MakeMyImageList()
        {

            List<ImageStrct> images = new List<ImageStrct>();



            // One instance serves all three queries, and each query opens and closes the
            // connection itself.
            MyModule mymodule = new MyModule();
            try
            {
                //背景图片
                DataTable dt = mymodule.getDataTable("select 照片,id from 背景图片 order by id");


                if (dt != null && dt.Rows.Count > 0)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        if (dt.Rows[i]["照片"] != DBNull.Value)
                        {
                            byte[] imgBytesIn1 = (byte[])dt.Rows[i]["照片"];
                            MemoryStream ms1 = new MemoryStream(imgBytesIn1);
                            Image image = Image.FromStream(ms1);
                            ms1.Close();
                            ms1.Dispose();

                            // Rows of this table are keyed by id only.
                            images.Add(new ImageStrct() { image=image,imageid= dt.Rows[i]["id"].ToString(),tablename="背景图片" });
                        }
                    }
                }
                // 环节设置
                dt = mymodule.getDataTable("select 照片,名称 from 环节设置  order by id");


                if (dt != null && dt.Rows.Count > 0)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        if (dt.Rows[i]["照片"] != DBNull.Value)
                        {
                            byte[] imgBytesIn1 = (byte[])dt.Rows[i]["照片"];
                            MemoryStream ms1 = new MemoryStream(imgBytesIn1);
                            Image image = Image.FromStream(ms1);
                            ms1.Close();
                            ms1.Dispose();

                            // Rows of this table are keyed by their 名称 column in partname.
                            images.Add(new ImageStrct() { image = image, partname = dt.Rows[i]["名称"].ToString() ,tablename = "环节设置" });
                        }
                    }
                }

                //系统设置
                dt = mymodule.getDataTable("select 照片,环节名称,名称 from 系统设置  order by id");


                if (dt != null && dt.Rows.Count > 0)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        if (dt.Rows[i]["照片"] != DBNull.Value)
                        {
                            byte[] imgBytesIn1 = (byte[])dt.Rows[i]["照片"];
                            MemoryStream ms1 = new MemoryStream(imgBytesIn1);
                            Image image = Image.FromStream(ms1);
                            ms1.Close();
                            ms1.Dispose();

                            // Rows of this table carry both the 环节名称 column in partname and the 名称
                            // column in childpartname.
                            images.Add(new ImageStrct() { image = image, partname = dt.Rows[i]["环节名称"].ToString(),childpartname= dt.Rows[i]["名称"].ToString(), tablename = "系统设置" });
                        }
                    }
                }
                return images;
            }
            catch (Exception ex)
            {
                DialogUtil.Tip(ex);
                LogHelper.AppendLog(ex);
                // Returns a partial list rather than null, so callers always get a list.
                return images;
            }
        
        }


    }


}
