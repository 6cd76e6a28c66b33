/*
 * Shows a fixed dialog whose read-only box holds the serial string given to the constructor; the
 * button closes it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace IntelligentSoftware
{
    /// <summary>
    /// 激活界面：显示本机序列号，用户将其发给供应商，由供应商写入激活文件
    /// </summary>
    public partial class About : Form
    {
        private Label label1;
        private TextBox txtSerial;
        private Button btnClose;

        public About(string strSerial)
        {
            InitializeComponent();
            // Must follow InitializeComponent, which creates txtSerial.
            txtSerial.Text = strSerial;
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.txtSerial = new TextBox();
            this.btnClose = new Button();
            this.SuspendLayout();
            this.label1.Location = new Point(12, 15);
            this.label1.Name = "label1";
            this.label1.Size = new Size(420, 20);
            this.label1.Text = "本机序列号(请发送给供应商激活):";
            this.txtSerial.Location = new Point(12, 40);
            this.txtSerial.Name = "txtSerial";
            this.txtSerial.ReadOnly = true;
            this.txtSerial.Size = new Size(420, 21);
            this.btnClose.Location = new Point(357, 75);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new Size(75, 25);
            this.btnClose.Text = "关闭";
            this.btnClose.Click += new EventHandler(this.btnClose_Click);
            this.ClientSize = new Size(444, 112);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txtSerial);
            this.Controls.Add(this.btnClose);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "About";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "关于";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
