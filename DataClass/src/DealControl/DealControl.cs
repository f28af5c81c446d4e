/*
 * WinForms helpers that fill and reset controls. GetMenu mirrors a MenuStrip into a TreeView down
 * to three levels. Clear_Control walks a control tree and clears the visible input controls in it.
 * CreateTree builds a two-level TreeView from DataTable rows whose 标识 codes encode their parent.
 * Each call works only on the controls passed in and keeps no state between calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Data;
using System.Drawing.Drawing2D;
using System.Drawing;
namespace DataClass.DealControl
{
    public class DealControl
    {
        /// <summary>
        /// 取控件值转到树状图
        /// </summary>
        /// <param name="treeV"></param>
        /// <param name="MenuS"></param>
        public static void GetMenu(TreeView treeV, MenuStrip MenuS)
        {
            // Each top-level item becomes a root node, its drop-down items become children, and
            // their drop-down items become grandchildren; deeper levels are not copied. Nodes are
            // appended, so calling this twice on the same TreeView duplicates them.
            for (int i = 0; i < MenuS.Items.Count; i++)
            {
                TreeNode TBaseNode = treeV.Nodes.Add(MenuS.Items[i].Text);
                // Top-level items are cast directly, so a top-level item that is not a
                // ToolStripDropDownItem throws. Second-level items use as, and when that cast
                // fails their children are skipped.
                ToolStripDropDownItem mnuLevelOne = (ToolStripDropDownItem)MenuS.Items[i];

                if (mnuLevelOne.HasDropDownItems && mnuLevelOne.DropDownItems.Count > 0)
                {
                    for (int x = 0; x < mnuLevelOne.DropDownItems.Count; x++)
                    {
                        TreeNode TBaseNodeChd = TBaseNode.Nodes.Add(mnuLevelOne.DropDownItems[x].Text);
                        ToolStripDropDownItem mnuLevelTwo = mnuLevelOne.DropDownItems[x] as ToolStripDropDownItem;
                        if (mnuLevelTwo != null && mnuLevelTwo.HasDropDownItems && mnuLevelTwo.DropDownItems.Count > 0)
                        {
                            for (int y = 0; y < mnuLevelTwo.DropDownItems.Count; y++)
                                TBaseNodeChd.Nodes.Add(mnuLevelTwo.DropDownItems[y].Text);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 清空控件集合中工元素(包括子元素)的值
        /// </summary>
        public static void Clear_Control(Control.ControlCollection Con)
        {
            // Matching is on the exact runtime type name, so subclasses of these controls are not
            // cleared. Hidden controls keep their values, but recursion into their children still
            // happens. A ComboBox is cleared only by setting Text, which leaves its item list
            // intact.
            foreach (Control C in Con)
            {
                if (C.GetType().Name == "TextBox")
                    if (((TextBox)C).Visible) ((TextBox)C).Clear();
                if (C.GetType().Name == "MaskedTextBox")
                    if (((MaskedTextBox)C).Visible) ((MaskedTextBox)C).Clear();
                if (C.GetType().Name == "ComboBox")
                    if (((ComboBox)C).Visible) ((ComboBox)C).Text = "";
                if (C.GetType().Name == "PictureBox")
                    if (((PictureBox)C).Visible) ((PictureBox)C).Image = null;
                Clear_Control(C.Controls);
            }
        }


        /// <summary>
        /// 弹出构建树
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="treeView"></param>
        public static void CreateTree(DataTable dt, TreeView treeView)
        {
            try
            {
                treeView.Nodes.Clear();
                // Image index 0 marks root nodes and 1 marks child nodes; index 2 is shown for
                // whichever node is selected.
                ImageList img = new ImageList();
                img.Images.Add(Resource1.parent);
                img.Images.Add(Resource1.child);
                img.Images.Add(Resource1.blank);
                treeView.ImageList = img;
                treeView.SelectedImageIndex = 2;
                // Maps each 标识 code to its node so that a child row can find its parent. A
                // duplicate code makes Add throw, which ends the build through the catch.
                SortedList sl = new SortedList();
                TreeNode tn = new TreeNode();
                string str = "";//临时用的字符串，此处运用在树形表中树的枝结构的索引
                // A null or empty table gives a single placeholder node instead of an empty tree.
                if (dt == null || dt.Rows.Count <= 0)
                {
                    tn.Text = "为空";
                    treeView.Nodes.Add(tn);
                }
                else
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        // Codes of length 4 are roots. Codes of length 6 are children whose parent
                        // code is their first four characters, so 010203 goes under 0102; other
                        // lengths are ignored. A parent row must come before its children:
                        // otherwise IndexOfKey gives -1, GetByIndex throws, and the message box
                        // shows the error with the tree only partly built.
                        if (dt.Rows[i]["标识"].ToString().Length == 4)
                        {
                            TreeNode node = new TreeNode();
                            node.Text = dt.Rows[i]["内容"].ToString();
                            node.Tag = dt.Rows[i]["标识"].ToString();
                            node.ImageIndex = 0;
                            sl.Add(dt.Rows[i]["标识"].ToString(), node);
                            treeView.Nodes.Add(node);
                            node.Expand();

                        }
                        else if (dt.Rows[i]["标识"].ToString().Length == 6)
                        {
                            str = dt.Rows[i]["标识"].ToString();
                            str = str.Substring(0, str.Length - 2);
                            TreeNode parentNode = (TreeNode)sl.GetByIndex(sl.IndexOfKey(str));
                            TreeNode node = new TreeNode();
                            node.Text = dt.Rows[i]["内容"].ToString();
                            node.Tag = dt.Rows[i]["标识"].ToString();
                            node.ImageIndex = 1;
                            sl.Add(dt.Rows[i]["标识"].ToString(), node);
                            parentNode.Nodes.Add(node);
                        }
                    }
                    treeView.ExpandAll();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
