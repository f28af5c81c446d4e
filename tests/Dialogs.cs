using System;
using System.Linq;
using System.Windows.Forms;

namespace Program.Tests
{
    /// <summary>
    /// Answers the modal dialogs that an action opens: a WinForms timer, running inside their own
    /// message loop, closes each with the given result. Returns the titles and texts it closed.
    /// </summary>
    public static class Dialogs
    {
        public static string[] Answer(DialogResult result, Action action, Action<Form> fill = null)
        {
            var closed = new System.Collections.Generic.List<string>();
            using (var timer = new Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                    {
                        if (!form.Modal) continue;
                        closed.Add(form.Text + ": " + string.Join(" ", AllControls(form).Select(c => c.Text)));
                        if (fill != null) fill(form);
                        else form.DialogResult = result;
                    }
                };
                timer.Start();
                action();
            }
            return closed.ToArray();
        }

        /// <summary>Answers the file dialog that the action opens with the given file.</summary>
        public static void PickFile(string path, Action action)
        {
            Answer(DialogResult.OK, action, form =>
            {
                var controls = AllControls(form).ToList();
                controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                controls.OfType<Button>().First(b => b.Text == "Open").PerformClick();
            });
        }

        public static System.Collections.Generic.IEnumerable<Control> AllControls(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control d in AllControls(c)) yield return d;
            }
        }
    }
}
