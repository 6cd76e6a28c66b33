/*
 * Records each named control's centre point, size and font size, then later moves, resizes and
 * re-fonts the same controls in proportion to how much a container has grown or shrunk.
 * GetAllInitInfo walks the control tree and stores one comma-separated string per control name in
 * ControlsInfo. ControlsChangeInit turns the container's current size into scaleX and scaleY
 * against the recorded reference size. ControlsChange or ManualChangeControls then applies those
 * shared ratios. Call the methods in that order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;

namespace NetFormAutoSizeOperation
{
    public class FormAutoSizeOperation
    {
        private Form mainForm;
        /// <summary>
        /// Reference size, set only by GetAllInitInfo; until then it is zero, so ControlsChangeInit
        /// would divide by zero.
        /// </summary>
        private double formWidth;
        private double formHeight;
        private double scaleX = 1;//水平缩放比例
        private double scaleY = 1;//垂直缩放比例

        //将窗体上控件的名称、位置、大小等信息，存入字典
        private Dictionary<string, string> ControlsInfo = new Dictionary<string, string>();

        public FormAutoSizeOperation(Form main)
        {
            this.mainForm = main;
        }

        /// <summary>
        /// Returns the total entry count in ControlsInfo across all calls so far, not just this
        /// container's. Dictionary.Add throws on a repeated name, so names must be unique across
        /// the tree and the method cannot be rerun without clearing.
        /// </summary>
        public int GetAllInitInfo(Control ctrlContainer)
        {
            // The reference size is taken only when the container sits directly on mainForm.
            // ControlsChangeInit divides by it, so this call must come first with such a container.
            if (ctrlContainer.Parent == this.mainForm)
            {
                this.formWidth = ctrlContainer.Width;
                this.formHeight = ctrlContainer.Height;//保存窗体的宽度与高度
            }

            foreach (Control c in ctrlContainer.Controls)
            {
                if (c.Name.Trim() != "")
                {
                    //添加控件中点的坐标，而非原点坐标
                    //记录宽高的绝对值，而未记录缩放比例
                    ControlsInfo.Add(c.Name, (c.Left + c.Width / 2).ToString() + "," +
                        (c.Top + c.Height / 2).ToString() + "," +
                        c.Width.ToString() + "," + c.Height.ToString() + "," + c.Font.Size.ToString(CultureInfo.InvariantCulture));
                }

                // Recursion happens even for unnamed controls, so their named children are still
                // recorded.
                if (!(c is UserControl) && c.Controls.Count > 0) //窗体上的控件的Control属性中包含的Control不必再取信息?
                {
                    GetAllInitInfo(c);//递归调用
                }
            }

            return ControlsInfo.Count;
        }
        /// <summary>
        /// For example, a reference width of 800 and a current width of 1200 give a scaleX of 1.5.
        /// </summary>
        public void ControlsChangeInit(Control ctrlContainer)
        {
            scaleX = ctrlContainer.Width / formWidth;
            scaleY = ctrlContainer.Height / formHeight;
        }
        public void ControlsChange(Control ctrlContainer)
        {
            //递归调用时无需再次计算scaleX与scaleY
            double[] ctrlInfo = new double[5];
            string[] strAryInfo;//从控件容量ControlsInfo提取的控件坐标等信息

            //防止同一窗体上的TabPage反向读取原窗体上Control的情况
            foreach (Control c in ctrlContainer.Controls)
            {
                // An unnamed control is skipped along with its whole subtree here. A named control
                // missing from ControlsInfo makes the lookup throw KeyNotFoundException.
                if (c.Name.Trim() != "")
                {
                    if (!(c is UserControl) && c.Controls.Count > 0)//控件是窗体上的控件，并且自身还存在子控件
                    {
                        ControlsChange(c);
                    }

                    strAryInfo = ControlsInfo[c.Name].Split(',');

                    for (int i = 0; i < 5; i++)
                    {
                        ctrlInfo[i] = Convert.ToDouble(strAryInfo[i], CultureInfo.InvariantCulture);//提取信息中的坐标、长宽等信息;将字符转为浮点型
                    }

                    double width = ctrlInfo[2] * scaleX;
                    double height = ctrlInfo[3] * scaleY;
                    // For example, Left 10 and Width 75 were stored as centre 47 (75 / 2 truncates
                    // to 37) and width 75. At a scale of 1.5, Left is 70.5 - 56.25 = 14.25, which
                    // gives 14. Convert.ToInt32 rounds halves to even, so the width of 112.5
                    // becomes 112.
                    c.Left = Convert.ToInt32((ctrlInfo[0] * scaleX) - width / 2);
                    c.Top = Convert.ToInt32((ctrlInfo[1] * scaleY) - height / 2);
                    c.Width = Convert.ToInt32(width);
                    c.Height = Convert.ToInt32(height);

                    // A container shrunk to nothing gives no font size above zero; the font is kept.
                    if (Math.Min(scaleX, scaleY) > 0)
                        c.Font = new System.Drawing.Font(c.Font.Name,
                    (float)(ctrlInfo[4] * Math.Min(scaleX, scaleY)));
                }
            }
        }
        /// <summary>
        /// Reuses the current scaleX and scaleY without recomputing them. It adjusts only the
        /// GroupBox's children, not the GroupBox itself.
        /// </summary>
        public void ManualChangeControls(GroupBox GB)//主要用于TabControl，但是需要在前端通过for循环，定义一下要调整的范围，否则会出现反向读取的现象：
        {                                            //这里的函数是ControlsChange，而不是ControlsChangeInit；受限于if逻辑结构，ControlsChangeInit不适合在特定区域更新信息
            double[] ctrlInfo = new double[5];
            string[] strAryInfo;//从控件容量ControlsInfo提取的控件坐标等信息

            //防止同一窗体上的TabPage反向读取原窗体上Control的情况
            foreach (Control c in GB.Controls)
            {
                if (c.Name.Trim() != "")
                {
                    if (!(c is UserControl) && c.Controls.Count > 0)//控件是窗体上的控件，并且自身还存在子控件
                    {
                        ControlsChange(c);
                    }

                    strAryInfo = ControlsInfo[c.Name].Split(',');

                    for (int i = 0; i < 5; i++)
                    {
                        ctrlInfo[i] = Convert.ToDouble(strAryInfo[i], CultureInfo.InvariantCulture);//提取信息中的坐标、长宽等信息;将字符转为浮点型
                    }

                    double width = ctrlInfo[2] * scaleX;
                    double height = ctrlInfo[3] * scaleY;
                    c.Left = Convert.ToInt32((ctrlInfo[0] * scaleX) - width / 2);
                    c.Top = Convert.ToInt32((ctrlInfo[1] * scaleY) - height / 2);
                    c.Width = Convert.ToInt32(width);
                    c.Height = Convert.ToInt32(height);
                    // The smaller ratio keeps text fitting in both directions. The new Font takes
                    // only the family name and size.
                    if (Math.Min(scaleX, scaleY) > 0)
                        c.Font = new System.Drawing.Font(c.Font.Name,
                    (float)(ctrlInfo[4] * Math.Min(scaleX, scaleY)));
                }
            }
        }
    }
}
