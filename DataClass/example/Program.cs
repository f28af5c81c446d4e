using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using DataClass;

namespace DataClassExample
{
    /// <summary>
    /// Example: Example.exe 数据库文件 [标识=内容 ...]
    /// Opens the database (an empty file is made if none exists), creates the table 科目 when it is
    /// missing, adds the given rows and shows them in a ComboBox and a TreeView.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            string file = Path.GetFullPath(args.Length > 0 ? args[0] : "example.db");
            if (!File.Exists(file))
                File.WriteAllBytes(file, new byte[0]);
            MyModule db = new MyModule("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + file);

            if (!db.checkField("科目", "标识"))
                db.CreateTable("科目", new Dictionary<string, string> { { "标识", "varchar(20)" }, { "内容", "varchar(50)" } });
            for (int i = 1; i < args.Length; i++)
            {
                string[] row = args[i].Split(new[] { '=' }, 2);
                db.getsqlcom("insert into 科目 (标识,内容) values (?,?)", row[0], row.Length > 1 ? row[1] : "");
            }

            ComboBox combo = new ComboBox { Dock = DockStyle.Top };
            TreeView tree = new TreeView { Dock = DockStyle.Fill };
            db.KemuInfo(combo, "select 内容 from 科目 order by 标识", "内容");
            DataClass.DealControl.DealControl.CreateTree(db.getDataTable("select 标识,内容 from 科目 order by 标识"), tree);

            Form form = new Form { Text = "科目 - " + file, Width = 400, Height = 300 };
            form.Controls.Add(tree);
            form.Controls.Add(combo);
            Application.Run(form);
        }
    }
}
