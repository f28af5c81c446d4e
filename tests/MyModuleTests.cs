/*
 * Tests MyModule's query helpers against a fresh Jet database per test. It covers scalar reads and
 * their typed out overloads, positional parameter binding, insert ids, and next-number generation.
 * It also covers table and list reads, three batch forms and how each treats a failing statement,
 * schema checks, combo box filling, and a missing database file. Ids start at 1 in insert order,
 * and several assertions rely on that.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DataClass;
using Xunit;

namespace Program.Tests
{
    public class MyModuleTests
    {
        /// <summary>
        /// A table spec in Db.New's form: name, colon, then comma-separated column name and type;
        /// an id column exists besides these.
        /// </summary>
        private const string Goods = "商品:名称 varchar(50),数量 int,价格 float,启用 bit";

        [Fact]
        public void ScalarReadsGiveTheFirstValueInEachForm()
        {
            MyModule m = Db.New(Goods);
            m.getsqlcom("insert into 商品 (名称,数量,价格,启用) values (?,?,?,?)", "苹果", 3, 2.5, true);

            // getnumsql returns the first column of the first row as an object; getintsql returns
            // it as an int, here count(*) = 1.
            Assert.Equal(3, Convert.ToInt32(m.getnumsql("select 数量 from 商品")));
            Assert.Equal(1, m.getintsql("select count(*) from 商品"));
            // The out overloads convert the first value to the declared type, so bit reads as bool
            // and float as double.
            m.getnumsql("select 数量 from 商品", out int n);
            m.getnumsql("select 启用 from 商品", out bool b);
            m.getnumsql("select 价格 from 商品", out double d);
            m.getnumsql("select 名称 from 商品", out string s);
            Assert.Equal(new object[] { 3, true, 2.5, "苹果" }, new object[] { n, b, d, s });
        }

        [Fact]
        public void CommandsBindParametersByPositionAndInsertsGiveTheNewId()
        {
            MyModule m = Db.New(Goods);
            // Parameters bind by position whatever their names, @0 and @a alike; GetInsertId
            // returns the new row's id.
            Assert.Equal(1, m.GetInsertId("insert into 商品 (名称,数量) values (@0,@1)", "苹果", 3));
            Assert.Equal(2, m.GetInsertId("insert into 商品 (名称,数量) values (@a,@b)", "梨", 4));
            // The affected row count is returned: both rows have 数量 above 1 (3 and 4), so 2.
            Assert.Equal(2, m.getsqlcom("update 商品 set 数量=? where 数量>?", 9, 1));
            Assert.Equal("梨", m.getDataRow("select 名称 from 商品 where id=2")["名称"]);
        }

        [Fact]
        public void NextNumbersStartFromTheDefaultThenFollowTheMaximum()
        {
            MyModule m = Db.New("编码:编号 varchar(10),序号 int");
            // On an empty table GetID gives the passed default, 7; once 序号 41 exists it gives the
            // maximum plus one, 42.
            Assert.Equal(7, m.GetID("编码", "序号", 7));
            // GetAutocoding pads to five digits: 00001 on an empty table, 00042 after 00041.
            Assert.Equal("00001", m.GetAutocoding("编码", "编号"));
            m.getsqlcom("insert into 编码 (编号,序号) values (?,?)", "00041", 41);
            Assert.Equal(42, m.GetID("编码", "序号"));
            Assert.Equal("00042", m.GetAutocoding("编码", "编号"));
        }

        [Fact]
        public void TablesReadAsTablesRowsAndLists()
        {
            MyModule m = Db.New(Goods);
            m.getsqlcom("insert into 商品 (名称) values (?)", "苹果");
            m.getsqlcom("insert into 商品 (名称) values (?)", "梨");

            DataTable dt = m.getDataTable("select 名称 from 商品 order by id");
            Assert.Equal(new[] { "苹果", "梨" }, m.GetColumnValues<string>(dt, "名称"));
            Assert.Equal(new[] { "苹果", "梨" }, m.getListString("select 名称 from 商品 order by id", "名称"));
            Assert.Equal("梨", m.getDataRow("select 名称 from 商品 order by id desc")["名称"]);
            // No matching row gives null rather than an empty row.
            Assert.Null(m.getDataRow("select 名称 from 商品 where id=99"));
        }

        [Fact]
        public void StatementBatchesCommitEachStatementAndSkipTheFailingOne()
        {
            MyModule m = Db.New(Goods);
            // Each statement commits alone, so the insert into the missing table is skipped. The
            // list holds the ids of the two successful inserts.
            List<int> ids = m.getsqlcom(new List<SqlStrParameter>
            {
                new SqlStrParameter { strsql = "insert into 商品 (名称) values (?)", pram = new object[] { "苹果" } },
                new SqlStrParameter { strsql = "insert into 没有的表 (名称) values (?)", pram = new object[] { "坏" } },
                new SqlStrParameter { strsql = "insert into 商品 (名称) values (?)", pram = new object[] { null } },
            });
            Assert.Equal(new[] { 1, 2 }, ids);
            // The null parameter comes back as an empty string, not DBNull.
            Assert.Equal("", m.getDataRow("select 名称 from 商品 where id=2")["名称"]);

            List<object> values = m.getobjectsqlcom(new List<SqlStrParameter>
            {
                new SqlStrParameter { strsql = "select count(*) from 商品" },
                new SqlStrParameter { strsql = "select 名称 from 商品 where id=?", pram = new object[] { 1 } },
            });
            // One scalar per statement, in order; count is compared as text so its numeric type
            // does not matter.
            Assert.Equal(new[] { "2", "苹果" }, values.Select(v => v.ToString()));
        }

        [Fact]
        public void ResultBatchesKeepTheirWrites()
        {
            MyModule m = Db.New(Goods);
            List<object> values = m.getobjectsqlcom(new List<SqlStrParameter>
            {
                new SqlStrParameter { strsql = "insert into 商品 (名称) values (?)", pram = new object[] { "苹果" } },
                new SqlStrParameter { strsql = "select count(*) from 商品" },
            });
            // The insert is seen by the later count in the same batch and stays after the call.
            Assert.Equal("1", values[1].ToString());
            Assert.Equal(new[] { "苹果" }, m.getListString("select 名称 from 商品", "名称"));
        }

        [Fact]
        public void ObjectBatchesRollBackOnlyTheFailingObject()
        {
            MyModule m = Db.New(Goods);
            // Each SqlObject is its own transaction: 梨 is rolled back with the failing statement,
            // while the first object's 苹果 stays.
            m.getsqlcom(new List<SqlObject>
            {
                new SqlObject { sqlstrparameterlist = new List<SqlStrParameter> {
                    new SqlStrParameter { strsql = "insert into 商品 (名称) values (?)", pram = new object[] { "苹果" } } } },
                new SqlObject { sqlstrparameterlist = new List<SqlStrParameter> {
                    new SqlStrParameter { strsql = "insert into 商品 (名称) values (?)", pram = new object[] { "梨" } },
                    new SqlStrParameter { strsql = "insert into 没有的表 (名称) values (?)", pram = new object[] { "坏" } } } },
            });
            Assert.Equal(new[] { "苹果" }, m.getListString("select 名称 from 商品", "名称"));
        }

        [Fact]
        public void StringBatchesShareOneTransaction()
        {
            MyModule m = Db.New(Goods);
            // A string list shares one transaction, so the failure in the second batch also undoes
            // 桃.
            m.getsqlcom(new List<string> { "insert into 商品 (名称) values ('苹果')", "insert into 商品 (名称) values ('梨')" });
            m.getsqlcom(new List<string> { "insert into 商品 (名称) values ('桃')", "insert into 没有的表 (名称) values ('坏')" });
            Assert.Equal(new[] { "苹果", "梨" }, m.getListString("select 名称 from 商品 order by id", "名称"));

            // A list of queries gives one table per query, in order.
            List<DataTable> tables = m.getDataTable(new List<string> { "select count(*) as n from 商品", "select 名称 from 商品 where id=2" });
            Assert.Equal(new object[] { "2", "梨" }, new object[] { tables[0].Rows[0][0].ToString(), tables[1].Rows[0][0] });
        }

        [Fact]
        public void CreateTableMakesColumnsThatCheckFieldFinds()
        {
            MyModule m = Db.New("学生:姓名 varchar(20)");
            Assert.True(m.checkField("学生", "姓名"));
            // The ID column, which CreateTable adds, is found; a missing column or a missing table
            // gives false.
            Assert.True(m.checkField("学生", "ID"));
            Assert.False(m.checkField("学生", "年龄"));
            Assert.False(m.checkField("老师", "姓名"));
        }

        [Fact]
        public void KemuInfoFillsTheComboBoxSkippingEmptyValues()
        {
            MyModule m = Db.New("科目:名称 varchar(20)");
            foreach (string name in new[] { "语文", "", "数学" })
                m.getsqlcom("insert into 科目 (名称) values (?)", name);
            var box = new ComboBox();
            // The empty value is skipped, so two items are added in query order.
            m.KemuInfo(box, "select 名称 from 科目 order by id", "名称");
            Assert.Equal(new[] { "语文", "数学" }, box.Items.Cast<string>());
        }

        [Fact]
        public void AMissingDatabaseShowsTheDialogAndGivesTheDefault()
        {
            // Points new MyModule instances at a missing file; the next Db.New resets it.
            MyModule.m_str_sqlcon = Db.ConnectionString("/nonexistent/info.exe");
            MyModule m = new MyModule();
            int rows = -1;
            string[] shown = null;
            // Dialogs.Answer closes the error dialog with OK so the call returns. The insert must
            // give 0, show a dialog, and log the failing connection string to debug.txt.
            string logged = Db.LogGrowth("debug.txt", () =>
                shown = Dialogs.Answer(DialogResult.OK, () => rows = m.getsqlcom("insert into 商品 (名称) values (?)", "苹果")));
            Assert.Equal(0, rows);
            Assert.NotEmpty(shown);
            Assert.Contains("/nonexistent/info.exe", logged);
        }
    }
}
