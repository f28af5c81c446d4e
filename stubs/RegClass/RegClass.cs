// Stand-in for the maker's licence library (namespaces RegClass and AgentInfo), whose licence
// server can't be had. It always refuses: CheckReg is false whatever was stored, and the
// registration dialog refuses every registration. There is no key and no way past it.
using System.Collections.Generic;
using System.Windows.Forms;

namespace AgentInfo
{
    public class Product
    {
        public Product(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public class ProductInfo
    {
        public ProductInfo(string name)
        {
            productlist = new List<Product> { new Product(name) };
        }

        public List<Product> productlist { get; private set; }
    }
}

namespace RegClass
{
    public static class PublicRegVar
    {
        public static AgentInfo.Product proinfo;
        public static string SoftName;
        public static bool boolreg;
    }

    public class SoftReg
    {
        /// <summary>
        /// The licence server's answer: never registered.
        /// </summary>
        public bool CheckReg()
        {
            return false;
        }
    }

    /// <summary>
    /// The registration dialog: takes a code and refuses it.
    /// </summary>
    public class Form4 : Form
    {
        private readonly TextBox code = new TextBox { Dock = DockStyle.Top };

        public Form4()
        {
            Text = "注册 " + PublicRegVar.SoftName;
            Button register = new Button { Text = "注册", Dock = DockStyle.Bottom };
            register.Click += (sender, e) => MessageBox.Show("注册失败：注册码无效。", "提示");
            Controls.Add(code);
            Controls.Add(register);
        }
    }
}
