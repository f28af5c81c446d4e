using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using DataClass;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Program.Tests
{
    /// <summary>
    /// A new database file (an empty file is an empty database) that every MyModule uses through
    /// MyModule.m_str_sqlcon, as the library's callers redirect it.
    /// </summary>
    public static class Db
    {
        public static string ConnectionString(string file)
        {
            return "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + file + ";Persist Security Info=False";
        }

        /// <summary>The file of the newest database.</summary>
        public static string File { get; private set; }

        public static MyModule New(params string[] tables)
        {
            string file = File = Path.Combine(TestDir.New(), "info.exe");
            System.IO.File.WriteAllBytes(file, new byte[0]);
            MyModule.m_str_sqlcon = ConnectionString(file);
            MyModule m = new MyModule();
            foreach (string table in tables)
            {
                string[] parts = table.Split(':');
                var columns = new Dictionary<string, string>();
                foreach (string column in parts[1].Split(','))
                    columns.Add(column.Split(' ')[0], column.Split(' ')[1]);
                m.CreateTable(parts[0], columns);
            }
            return m;
        }

        /// <summary>The text a log file gained while the action ran.</summary>
        public static string LogGrowth(string name, Action action)
        {
            string file = Path.Combine(Application.StartupPath, name);
            long before = System.IO.File.Exists(file) ? new FileInfo(file).Length : 0;
            action();
            using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                stream.Position = before;
                return new StreamReader(stream).ReadToEnd();
            }
        }
    }
}
