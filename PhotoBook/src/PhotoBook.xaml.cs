/*
 * Builds the book viewer window. On startup it runs a registration check, stores the result in
 * shared static fields and shows or hides a trial banner and register button to match. It then
 * points the book control at a folder beside the executable. The button and menu handlers either
 * open the registration dialog or close the window.
 */
using System.Windows;
using System.Windows.Controls;
using RegClass;
namespace PhotoBook
{
    /// <summary>
    /// PhotoBook.xaml 的交互逻辑
    /// </summary>
    public partial class PhotoBookViewer : Window
    {
        public PhotoBookViewer()
        {
            InitializeComponent();

            // These shared static values are set before the check on the following lines, so they
            // are already in place when CheckReg is called.
            RegClass.PublicRegVar.proinfo = new AgentInfo.ProductInfo("顶伯触摸屏翻书系统").productlist[0];
            RegClass.PublicRegVar.SoftName = "顶伯触摸屏翻书系统";
            RegClass.SoftReg myreg = new SoftReg();
            // The result is kept in a shared static field and also picks which branch below runs.
            RegClass.PublicRegVar.boolreg= myreg.CheckReg();
            if (!RegClass.PublicRegVar.boolreg)
            {
                text.Visibility = Visibility.Visible;
                btn_reg.Visibility = Visibility.Visible;
                text1.Text = "bralara";
                text2.Text = "触摸屏翻书系统";
                text3.Text = "您目前使用的是试用版软件，如需购买，请联系12345678901";

            }
            else
            {
                text.Visibility = Visibility.Hidden;
                btn_reg.Visibility = Visibility.Hidden;
            }

            // The pictures of the book are in the folder "book" beside PhotoBook.exe.
            photoBook.BookPath = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "book");
        }

        private void OnExit(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Opens the same modal registration dialog as the menu handler; ShowDialog blocks until
        /// that dialog closes.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            RegClass.Form4 myform = new Form4();
            myform.ShowDialog();
        }

        private void menu_reg_Click(object sender, RoutedEventArgs e)
        {
            RegClass.Form4 myform = new Form4();
            myform.ShowDialog();
        }

        private void menu_exit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

    }
}
