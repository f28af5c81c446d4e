/*
 * Checks DealControl's copying of menus into trees, its clearing of inputs and its building of
 * trees from coded rows. It also checks DialogUtil.Confim and DealMusic's copying and playing of
 * sounds. Each test builds its WinForms controls or data in place and compares the outcome. Trees
 * are compared through the flattened text that Tree gives, so any mismatch shows up as two
 * differing strings.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DataClass.PlayMp3;
using DataClass.Utils;
using Xunit;
using DealControlClass = DataClass.DealControl.DealControl;

namespace Program.Tests
{
    public class ControlTests
    {
        /// <summary>
        /// Flattens the nodes into one string: node texts are joined by commas, and a node's
        /// children follow it in parentheses. For example, 数学 with children 代数 and 几何 gives
        /// 数学(代数,几何).
        /// </summary>
        private static string Tree(TreeNodeCollection nodes)
        {
            return string.Join(",", nodes.Cast<TreeNode>().Select(n => n.Text + (n.Nodes.Count > 0 ? "(" + Tree(n.Nodes) + ")" : "")));
        }

        [Fact]
        public void MenusCopyIntoTreesWithTheirThreeLevels()
        {
            var menu = new MenuStrip();
            var file = new ToolStripMenuItem("文件");
            var open = new ToolStripMenuItem("打开");
            open.DropDownItems.Add("最近");
            file.DropDownItems.Add(open);
            file.DropDownItems.Add(new ToolStripSeparator());
            file.DropDownItems.Add(new ToolStripMenuItem("退出"));
            menu.Items.Add(file);
            menu.Items.Add(new ToolStripMenuItem("帮助"));
            var tree = new TreeView();
            DealControlClass.GetMenu(tree, menu);
            // The double comma shows that the separator becomes a node with empty text rather than
            // being skipped.
            Assert.Equal("文件(打开(最近),,退出),帮助", Tree(tree.Nodes));
        }

        [Fact]
        public void ClearEmptiesOnlyTheVisibleInputs()
        {
            using (var form = new Form())
            {
                var text = new TextBox { Text = "a" };
                var hidden = new TextBox { Text = "b", Visible = false };
                var masked = new MaskedTextBox { Text = "c" };
                var combo = new ComboBox { Text = "d" };
                var picture = new PictureBox { Image = new System.Drawing.Bitmap(1, 1) };
                var label = new Label { Text = "e" };
                form.Controls.AddRange(new Control[] { text, hidden, masked, combo, picture, label });
                // The form is shown first because a control's Visible reads false while its parent
                // is not shown; otherwise the hidden box could not be told apart from the others.
                form.Show();
                DealControlClass.Clear_Control(form.Controls);
                Assert.Equal(new[] { "", "b", "", "", "e" }, new[] { text.Text, hidden.Text, masked.Text, combo.Text, label.Text });
                // The picture box counts as an input too, so its image is removed.
                Assert.Null(picture.Image);
            }
        }

        [Fact]
        public void ClearReachesInputsInsideGroups()
        {
            using (var form = new Form())
            {
                var text = new TextBox { Text = "a" };
                var group = new GroupBox();
                group.Controls.Add(text);
                form.Controls.Add(group);
                form.Show();
                DealControlClass.Clear_Control(form.Controls);
                Assert.Equal("", text.Text);
            }
        }

        [Fact]
        public void TreesAreBuiltFromFourAndSixCharacterMarks()
        {
            var dt = new DataTable();
            dt.Columns.Add("标识");
            dt.Columns.Add("内容");
            // In this data, 000101 lands under 0001, and 000201 and 000202 land under 0002,
            // matching on their first four characters.
            foreach (var row in new[] { "0001|语文", "000101|作文", "0002|数学", "000201|代数", "000202|几何" })
                dt.Rows.Add(row.Split('|'));
            var tree = new TreeView();
            DealControlClass.CreateTree(dt, tree);
            Assert.Equal("语文(作文),数学(代数,几何)", Tree(tree.Nodes));
            // The tree is given an ImageList holding three images, and a node's Tag holds its full
            // mark.
            Assert.Equal(3, tree.ImageList.Images.Count);
            Assert.Equal("000202", tree.Nodes[1].Nodes[1].Tag);
        }

        [Fact]
        public void AnEmptyTableGivesTheOneNodeEmpty()
        {
            var tree = new TreeView();
            // A table that lacks even the 标识 and 内容 columns still yields the placeholder node
            // instead of failing.
            DealControlClass.CreateTree(new DataTable(), tree);
            Assert.Equal("为空", Tree(tree.Nodes));
        }

        [Fact]
        public void ConfirmIsTrueOnlyForOk()
        {
            // ok starts false and cancel starts true, so each assertion passes only if Confim
            // really ran and returned the other value.
            bool ok = false, cancel = true;
            Dialogs.Answer(DialogResult.OK, () => ok = DialogUtil.Confim("继续吗？"));
            Dialogs.Answer(DialogResult.Cancel, () => cancel = DialogUtil.Confim("继续吗？"));
            Assert.True(ok);
            Assert.False(cancel);
        }

        [Fact]
        public void SoundsArePlayedAndThePickedOneIsCopied()
        {
            // A fresh name on each run keeps the copy beside the program from clashing with an
            // earlier run's file, and the finally block deletes that copy.
            string name = Guid.NewGuid().ToString("N") + ".wav";
            string beside = Path.Combine(Application.StartupPath, name);
            string picked = Path.Combine(TestDir.New(), "选.wav");
            File.WriteAllBytes(picked, Sound.Wav(500));
            try
            {
                bool copied = false;
                // The picked file is named 选.wav, yet it is expected in the startup folder under
                // name, so ChangeAudio must copy it under the name it is given.
                Dialogs.PickFile(picked, () => copied = DealMusic.ChangeAudio(name, "音频文件(*.wav)|*.wav"));
                Assert.True(copied);
                Assert.Equal(Sound.Wav(500), File.ReadAllBytes(beside));
                Assert.True(Sound.Played(() => DealMusic.PlayMusic(name, false)));
                Assert.True(Sound.Played(() => DealMusic.PlayMusic(new MemoryStream(Sound.Wav(600)))));
            }
            finally { File.Delete(beside); }
        }
    }
}
