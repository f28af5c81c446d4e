/*
 * Static wrappers over MessageBox.Show that give the application's warning, tip and OK/Cancel
 * confirmation dialogs fixed captions and icons. Overloads take a custom caption, or an exception
 * whose Message is shown.
 */
using System;
using System.Windows.Forms;

namespace DataClass.Utils
{
    public class DialogUtil
    {
        public static void Warnning(string msg)
        {
            MessageBox.Show(msg, "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public static void Tip(string msg)
        {
            MessageBox.Show(msg, "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        public static void Tip(string msg, string tip)
        {
            MessageBox.Show(msg, tip, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        /// <summary>
        /// Returns true only when OK is pressed; Cancel or closing the box gives false.
        /// </summary>
        public static bool Confim(string msg)
        {
            return MessageBox.Show(msg, "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK;
        }

        public static void Tip(Exception ex)
        {
            MessageBox.Show(ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        public static void Tip(Exception ex, string str)
        {
            MessageBox.Show(ex.Message + Environment.NewLine + str, "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

    }
}
