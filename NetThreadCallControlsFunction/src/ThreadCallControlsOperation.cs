/*
 * Moves single WinForms control updates onto the thread that owns each control, so worker threads
 * can set status text, log lines, labels, checkboxes and panels. Every method tests
 * InvokeRequired. When it is true, the method wraps the same statements in an Action and runs it
 * through Invoke, which blocks the caller until the UI thread has run it; otherwise it runs them
 * directly. The class holds no fields, so calls share no state beyond the controls passed in, and
 * only SetRichTextBoxTextCol is static.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace NetThreadCallControlsFunction
{
    public class ThreadCallControlsOperation
    {
        /// <summary>
        /// 跨线程更新状态栏
        /// </summary>
        /// <param name="statusStrip">状态栏</param>
        /// <param name="nIndex">状态栏索引</param>
        /// <param name="strText">状态信息</param>
        /// <param name="color">背景颜色</param>
        public void SetStatusLabelTextCol(StatusStrip statusStrip, int nIndex, string strText, System.Drawing.Color color)
        {
            if (statusStrip.InvokeRequired)
            {
                // Both statements sit in one delegate, so the text and the colour change together
                // in a single trip to the UI thread.
                Action action = new Action(() =>
                {
                    statusStrip.Items[nIndex].Text = strText;
                    statusStrip.Items[nIndex].BackColor = color;
                });
                // Invoke is synchronous, so the status item has already been updated when this
                // method returns.
                statusStrip.Invoke(action);
            }
            else
            {
                statusStrip.Items[nIndex].Text = strText;
                statusStrip.Items[nIndex].BackColor = color;
            }
        }

        /// <summary>
        /// 更新信息记录
        /// </summary>
        /// <param name="richTextBox">信息记录RichTextBox文本框</param>
        /// <param name="strText">信息记录文本</param>
        /// <param name="color">字体颜色</param>
        public static void SetRichTextBoxTextCol(RichTextBox richTextBox, string strText, System.Drawing.Color color)
        {
            if (richTextBox.InvokeRequired)
            {
                Action action = new Action(() =>
                {
                    richTextBox.SelectionColor = color;
                    richTextBox.AppendText(strText);
                    // On this path the newline follows the entry. The same-thread path below
                    // writes the newline before the entry, so the two paths break lines
                    // differently.
                    richTextBox.AppendText("\n");
                    richTextBox.ScrollToCaret(); //滚动到控件光标处  
                    // Once the box holds 500 or more lines it is emptied entirely rather than
                    // trimmed, so the log restarts blank. For example, the append that produces
                    // the 500th line wipes everything, including the entry just written.
                    if (richTextBox.Lines.Count() >= 500)
                    {
                        richTextBox.Clear();
                    }
                });
                richTextBox.Invoke(action);
            }
            else
            {
                // The newline comes first here, so a log written only from the UI thread starts
                // with an empty line and has no trailing break.
                richTextBox.AppendText("\n");
                richTextBox.SelectionColor = color;
                richTextBox.AppendText(strText);
                richTextBox.ScrollToCaret(); //滚动到控件光标处  
                if (richTextBox.Lines.Count() >= 500) richTextBox.Clear();
            }
        }

        /// <summary>
        /// 获取指定流程ID对应的TreeNode
        /// </summary>
        /// <param name="TV">TreeView控件</param>
        /// <param name="flowID">流程ID</param>
        /// <returns>返回TreeNode，无指定ID，则返回Null</returns>
        public TreeNode GetTreeNode(TreeView TV, int flowID)
        {
            // TN is captured by the lambda and assigned on the UI thread. Because Invoke waits for
            // the delegate to finish, the value is set before the return below reads it.
            TreeNode TN = null;
            if (TV.InvokeRequired)
            {
                Action action = new Action(() =>
                {
                    // flowID is used only as a position among the top-level nodes and is not
                    // matched against any node data. For example, with three root nodes, flowID 2
                    // returns the third node, while 3 or -1 returns null.
                    if (flowID < 0 || flowID >= TV.Nodes.Count) TN = null;
                    else TN = TV.Nodes[flowID];
                });
                TV.Invoke(action);
            }
            else
            {
                if (flowID < 0 || flowID >= TV.Nodes.Count) TN = null;
                else TN = TV.Nodes[flowID];
            }
            return TN;
        }

        /// <summary>
        /// 更新Label的文本和字体颜色
        /// </summary>
        /// <param name="LB">Label控件</param>
        /// <param name="strText">显示文本</param>
        /// <param name="color">字体颜色</param>
        public void SetLabelTextCol(Label LB, string strText, System.Drawing.Color color)
        {
            if (LB.InvokeRequired)
            {
                Action action = new Action(() =>
                {
                    LB.Text = strText;
                    LB.ForeColor = color;
                });
                LB.Invoke(action);
            }
            else
            {
                LB.Text = strText;
                LB.ForeColor = color;
            }
        }

        /// <summary>
        /// 设置某个控件是否可见
        /// </summary>
        /// <param name="LB">Label控件</param>
        /// <param name="bIsVisible">是否可见</param>
        public void SetLabelVisible(Label LB, bool bIsVisible)
        {
            if (LB.InvokeRequired)
            {
                Action action = new Action(() =>
                {
                    LB.Visible = bIsVisible;
                });
                LB.Invoke(action);
            }
            else
            {
                LB.Visible = bIsVisible;
            }
        }

        /// <summary>
        /// 更新CheckBox属性
        /// </summary>
        /// <param name="checkbox">CheckBox控件</param>
        /// <param name="bValue">是否选中</param>
        public void SetCheckBox(CheckBox checkbox, bool bValue)
        {
            if (checkbox.InvokeRequired)
            {
                Action action = new Action(() =>
                {
                    // Setting Checked here raises the checkbox's CheckedChanged handlers on the UI
                    // thread whenever the value actually changes.
                    checkbox.Checked = bValue;
                });
                checkbox.Invoke(action);
            }
            else
            {
                checkbox.Checked = bValue;
            }
        }

        /// <summary>
        /// 更新panel的颜色
        /// </summary>
        /// <param name="panel">Panel控件</param>
        /// <param name="color">背景颜色</param>
        public void SetPanelColor(Panel panel, System.Drawing.Color color)
        {
            if (panel.InvokeRequired)
            {
                Action action = new Action(() =>
                {
                    panel.BackColor = color;
                });
                panel.Invoke(action);
            }
            else
            {
                panel.BackColor = color;
            }
        }

        /// <summary>
        /// 刷新panel界面（使其无效并立即重绘）
        /// </summary>
        /// <param name="panel">Panel控件</param>
        public void RefreshPanel(Panel panel)
        {
            if (panel.InvokeRequired)
            {
                Action action = new Action(() =>
                {
                    // Refresh invalidates the panel and its children and repaints them at once,
                    // unlike UpdatePanel.
                    panel.Refresh();
                });
                panel.Invoke(action);
            }
            else
            {
                panel.Refresh();
            }
        }

        /// <summary>
        /// 立即重绘panel的无效区域
        /// </summary>
        /// <param name="panel">Panel控件</param>
        public void UpdatePanel(Panel panel)
        {
            if (panel.InvokeRequired)
            {
                Action action = new Action(() =>
                {
                    // Update only paints regions that are already invalidated, so if nothing is
                    // invalid, nothing is drawn.
                    panel.Update();
                });
                panel.Invoke(action);
            }
            else
            {
                panel.Update();
            }
        }
    }
}
