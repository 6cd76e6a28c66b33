/*
 * Holds the main window's state and helpers for ten numbered groups of controls, each with its own
 * labels, check boxes, status box and exception label. At start-up, CheckValidity decides whether
 * the window is usable. A matching Ethernet DNS suffix or a stored serial equal to the machine's
 * serial unlocks it; otherwise everything except the activate button is disabled.
 * StartRefreshExThread starts a thread that wakes once a second and reads the bIsReceived and
 * nNoDataCount arrays in allParams. It shows a group's exception label after ten passes with no
 * data. Log lines are wrapped in unstarted tasks that RunLogSavingTask later runs one after
 * another.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Net.NetworkInformation;
using System.Threading;
using System.Runtime.InteropServices.ComTypes;
using NetIniFileOperation;
using NetStandardOperation;
using NetLogOperation;
using NetCommunication.SerialPorts;
using NetThreadCallControlsFunction;
using NetFormAutoSizeOperation;
using System.Threading.Tasks;

namespace IntelligentSoftware
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Shared between the UI thread and the refresh thread. RefreshExLabel reads and writes
        /// bIsReceived and nNoDataCount at indexes 0 to 9, so both arrays must hold at least ten
        /// entries.
        /// </summary>
        Parameters allParams = new Parameters();
        StandardOperation standard = new StandardOperation();//标准函数库
        ThreadCallControlsOperation callControls = new ThreadCallControlsOperation();//跨线程调用控件

        Dictionary<string, int> DicEquipIndex = new Dictionary<string, int>();

        /// <summary>
        /// List of Task objects. RunLogSavingTask starts each task it is given, and a Task can be
        /// started only once, so a list must not be run a second time.
        /// </summary>
        List<Task> lstLogSavingTask = new List<Task>();

        FormAutoSizeOperation autoSize = null;//窗口大小自适应

        About about;

        int ControlsInfoCount = 0;//自适应操作元件的计数器

        int NoDataCount = 0;
        bool bIsSaveHexValue = false;
        bool bIsSavingTestData = false;

        /// <summary>
        /// CheckSerialNum reads the stored serial through iniFileSys, so it must be assigned before
        /// CheckValidity runs; left null, the call throws NullReferenceException.
        /// </summary>
        IniFileOperation iniFile;
        IniFileOperation iniFileSys;

        #region "--- 进行异常数据的线程定义 ---"
        /// <summary>
        /// Runs RefreshAllExLabel. CloseRefreshExThread only drops this reference, and the thread
        /// ends on its own once it sees bIsRefresh cleared.
        /// </summary>
        Thread tdLabelThread;//刷新主窗口中异常数据线程
        /// <summary>
        /// Loop flag for RefreshAllExLabel. It is set before the thread starts and is checked once
        /// per pass, so after it is cleared the loop exits within about one pass plus its
        /// one-second sleep.
        /// </summary>
        bool bIsRefresh = false;
        #endregion

        Thread tdDataRefresh;//数据刷新

        private System.ComponentModel.IContainer components = null;

        private Panel panelBG;
        private GroupBox GB_Cutter1;
        private Label lbCuttingGas1;
        private Label lbPassGas1;
        private Label lbDownCollimationMirror1;
        private Label lbFocusMirror1;
        private Label lbUpCollimationMirror1;
        private Label lbDownProtectMirror1;
        private Label label9;
        private Label label13;
        private Label lbUpProtectMirror1;
        private Label label11;
        private Label label7;
        private Label label5;
        private Label label3;
        private Label label1;
        private Label label16;
        private TabControl TC_MainControl;
        private TabPage tabPage1;
        private TabPage tabPage2;
        private TextBox txtStatusCutter1;
        private MenuStrip menuStripTop;
        private GroupBox groupBox11;
        private ToolStripMenuItem tsMenuItemStart;
        private ToolStripMenuItem tsMenuItemOpenAllChannels;
        private ToolStripMenuItem tsMenuItemCloseAllChannels;
        private RichTextBox rtxtLog1;
        private GroupBox groupBox12;
        private ComboBox cbbComName;
        private Button btnSetCommEnable;
        private ComboBox cbbParity;
        private ComboBox cbbStopBits;
        private Label label166;
        private ComboBox cbbDataBits;
        private Label label165;
        private ComboBox cbbBaudRate;
        private Label label164;
        private ComboBox cbbComNum;
        private Label label163;
        private Label label162;
        private Label label161;
        private GroupBox groupBox13;
        private CheckBox ckbEnableCutter9;
        private CheckBox ckbEnableCutter6;
        private CheckBox ckbEnableCutter3;
        private CheckBox ckbEnableCutter10;
        private CheckBox ckbEnableCutter7;
        private CheckBox ckbEnableCutter8;
        private CheckBox ckbEnableCutter5;
        private CheckBox ckbEnableCutter2;
        private CheckBox ckbEnableCutter4;
        private CheckBox ckbEnableCutter1;
        private Button brnSetCommParam;
        private ToolStripMenuItem tsMenuItemMemoryUsage;
        private ToolStripMenuItem tsMenuItemAboutSoftware;
        private GroupBox GB_Cutter10;
        private CheckBox ckbCuttingGas10;
        private CheckBox ckbPassGas10;
        private CheckBox ckbDownCollimationMirror10;
        private CheckBox ckbFocusMirror10;
        private CheckBox ckbUpCollimationMirror10;
        private CheckBox ckbDownProtectMirror10;
        private CheckBox ckbUpProtectMirror10;
        private TextBox txtStatusCutter10;
        private Label lbCuttingGas10;
        private Label lbPassGas10;
        private Label lbDownCollimationMirror10;
        private Label lbFocusMirror10;
        private Label lbUpCollimationMirror10;
        private Label lbDownProtectMirror10;
        private Label label152;
        private Label label153;
        private Label lbUpProtectMirror10;
        private Label label156;
        private Label label158;
        private Label label159;
        private Label label160;
        private GroupBox GB_Cutter5;
        private CheckBox ckbCuttingGas5;
        private CheckBox ckbPassGas5;
        private CheckBox ckbDownCollimationMirror5;
        private CheckBox ckbFocusMirror5;
        private CheckBox ckbUpCollimationMirror5;
        private CheckBox ckbDownProtectMirror5;
        private CheckBox ckbUpProtectMirror5;
        private TextBox txtStatusCutter5;
        private Label lbCuttingGas5;
        private Label lbPassGas5;
        private Label lbDownCollimationMirror5;
        private Label lbFocusMirror5;
        private Label lbUpCollimationMirror5;
        private Label lbDownProtectMirror5;
        private Label label72;
        private Label label73;
        private Label lbUpProtectMirror5;
        private Label label76;
        private Label label78;
        private Label label79;
        private Label label80;
        private GroupBox GB_Cutter9;
        private CheckBox ckbCuttingGas9;
        private CheckBox ckbPassGas9;
        private CheckBox ckbDownCollimationMirror9;
        private CheckBox ckbFocusMirror9;
        private CheckBox ckbUpCollimationMirror9;
        private CheckBox ckbDownProtectMirror9;
        private CheckBox ckbUpProtectMirror9;
        private TextBox txtStatusCutter9;
        private Label lbCuttingGas9;
        private Label lbPassGas9;
        private Label lbDownCollimationMirror9;
        private Label lbFocusMirror9;
        private Label lbUpCollimationMirror9;
        private Label lbDownProtectMirror9;
        private Label label136;
        private Label label137;
        private Label lbUpProtectMirror9;
        private Label label140;
        private Label label142;
        private Label label143;
        private Label label144;
        private GroupBox GB_Cutter4;
        private CheckBox ckbCuttingGas4;
        private CheckBox ckbPassGas4;
        private CheckBox ckbDownCollimationMirror4;
        private CheckBox ckbFocusMirror4;
        private CheckBox ckbUpCollimationMirror4;
        private CheckBox ckbDownProtectMirror4;
        private CheckBox ckbUpProtectMirror4;
        private TextBox txtStatusCutter4;
        private Label lbCuttingGas4;
        private Label lbPassGas4;
        private Label lbDownCollimationMirror4;
        private Label lbFocusMirror4;
        private Label lbUpCollimationMirror4;
        private Label lbDownProtectMirror4;
        private Label label56;
        private Label label57;
        private Label lbUpProtectMirror4;
        private Label label60;
        private Label label62;
        private Label label63;
        private Label label64;
        private GroupBox GB_Cutter8;
        private CheckBox ckbCuttingGas8;
        private CheckBox ckbPassGas8;
        private CheckBox ckbDownCollimationMirror8;
        private CheckBox ckbFocusMirror8;
        private CheckBox ckbUpCollimationMirror8;
        private CheckBox ckbDownProtectMirror8;
        private CheckBox ckbUpProtectMirror8;
        private TextBox txtStatusCutter8;
        private Label lbCuttingGas8;
        private Label lbPassGas8;
        private Label lbDownCollimationMirror8;
        private Label lbFocusMirror8;
        private Label lbUpCollimationMirror8;
        private Label lbDownProtectMirror8;
        private Label label120;
        private Label label121;
        private Label lbUpProtectMirror8;
        private Label label124;
        private Label label126;
        private Label label127;
        private Label label128;
        private GroupBox GB_Cutter3;
        private CheckBox ckbCuttingGas3;
        private CheckBox ckbPassGas3;
        private CheckBox ckbDownCollimationMirror3;
        private CheckBox ckbFocusMirror3;
        private CheckBox ckbUpCollimationMirror3;
        private CheckBox ckbDownProtectMirror3;
        private CheckBox ckbUpProtectMirror3;
        private TextBox txtStatusCutter3;
        private Label lbCuttingGas3;
        private Label lbPassGas3;
        private Label lbDownCollimationMirror3;
        private Label lbFocusMirror3;
        private Label lbUpCollimationMirror3;
        private Label lbDownProtectMirror3;
        private Label label40;
        private Label label41;
        private Label lbUpProtectMirror3;
        private Label label44;
        private Label label46;
        private Label label47;
        private Label label48;
        private GroupBox GB_Cutter7;
        private CheckBox ckbCuttingGas7;
        private CheckBox ckbPassGas7;
        private CheckBox ckbDownCollimationMirror7;
        private CheckBox ckbFocusMirror7;
        private CheckBox ckbUpCollimationMirror7;
        private CheckBox ckbDownProtectMirror7;
        private CheckBox ckbUpProtectMirror7;
        private TextBox txtStatusCutter7;
        private Label lbCuttingGas7;
        private Label lbPassGas7;
        private Label lbDownCollimationMirror7;
        private Label lbFocusMirror7;
        private Label lbUpCollimationMirror7;
        private Label lbDownProtectMirror7;
        private Label label104;
        private Label label105;
        private Label lbUpProtectMirror7;
        private Label label108;
        private Label label110;
        private Label label111;
        private Label label112;
        private GroupBox GB_Cutter2;
        private CheckBox ckbCuttingGas2;
        private CheckBox ckbPassGas2;
        private CheckBox ckbDownCollimationMirror2;
        private CheckBox ckbFocusMirror2;
        private CheckBox ckbUpCollimationMirror2;
        private CheckBox ckbDownProtectMirror2;
        private CheckBox ckbUpProtectMirror2;
        private TextBox txtStatusCutter2;
        private Label lbCuttingGas2;
        private Label lbPassGas2;
        private Label lbDownCollimationMirror2;
        private Label lbFocusMirror2;
        private Label lbUpCollimationMirror2;
        private Label lbDownProtectMirror2;
        private Label label24;
        private Label label25;
        private Label lbUpProtectMirror2;
        private Label label28;
        private Label label30;
        private Label label31;
        private Label label32;
        private GroupBox GB_Cutter6;
        private CheckBox ckbCuttingGas6;
        private CheckBox ckbPassGas6;
        private CheckBox ckbDownCollimationMirror6;
        private CheckBox ckbFocusMirror6;
        private CheckBox ckbUpCollimationMirror6;
        private CheckBox ckbDownProtectMirror6;
        private CheckBox ckbUpProtectMirror6;
        private TextBox txtStatusCutter6;
        private Label lbCuttingGas6;
        private Label lbPassGas6;
        private Label lbDownCollimationMirror6;
        private Label lbFocusMirror6;
        private Label lbUpCollimationMirror6;
        private Label lbDownProtectMirror6;
        private Label label88;
        private Label label89;
        private Label lbUpProtectMirror6;
        private Label label92;
        private Label label94;
        private Label label95;
        private Label label96;
        private CheckBox ckbCuttingGas1;
        private CheckBox ckbPassGas1;
        private CheckBox ckbDownCollimationMirror1;
        private CheckBox ckbFocusMirror1;
        private CheckBox ckbUpCollimationMirror1;
        private CheckBox ckbDownProtectMirror1;
        private CheckBox ckbUpProtectMirror1;
        private Button btnRefreshComNum;
        private TextBox txtComNumEnd;
        private TextBox txtComNumStart;
        private Label label167;
        private GroupBox groupBox14;
        private RichTextBox rtxtLog2;
        private System.Windows.Forms.Timer timer1;
        private Button btnRefreshComName;
        private TextBox txtComNameEnd;
        private TextBox txtComNameStart;
        private Label label2;
        private CheckBox ckbRisingTemperature1;
        private Label lbRisingTemperature1;
        private Label label4;
        private Label label20;
        private Label label19;
        private Label label18;
        private Label label17;
        private Label label23;
        private Label label22;
        private Label label15;
        private Label label14;
        private Label label27;
        private Label label26;
        private Label label12;
        private Label label10;
        private Label label33;
        private Label label29;
        private Label label8;
        private Label label6;
        private Label label36;
        private Label label35;
        private CheckBox ckbRisingTemperature10;
        private Label lbRisingTemperature10;
        private Label label59;
        private CheckBox ckbRisingTemperature5;
        private Label lbRisingTemperature5;
        private Label label43;
        private CheckBox ckbRisingTemperature9;
        private Label lbRisingTemperature9;
        private Label label55;
        private CheckBox ckbRisingTemperature4;
        private Label lbRisingTemperature4;
        private Label label39;
        private CheckBox ckbRisingTemperature8;
        private Label lbRisingTemperature8;
        private Label label53;
        private CheckBox ckbRisingTemperature3;
        private Label lbRisingTemperature3;
        private Label label37;
        private CheckBox ckbRisingTemperature7;
        private Label lbRisingTemperature7;
        private Label label51;
        private CheckBox ckbRisingTemperature2;
        private Label lbRisingTemperature2;
        private Label label21;
        private CheckBox ckbRisingTemperature6;
        private Label lbRisingTemperature6;
        private Label label49;
        private Label label81;
        private Label label77;
        private Label label65;
        private Label label61;
        private Label label75;
        private Label label74;
        private Label label58;
        private Label label54;
        private Label label71;
        private Label label70;
        private Label label52;
        private Label label50;
        private Label label69;
        private Label label68;
        private Label label45;
        private Label label42;
        private Label label67;
        private Label label66;
        private Label label38;
        private Label label34;
        private Label lbException10;
        private Label lbException5;
        private Label lbException9;
        private Label lbException4;
        private Label lbException8;
        private Label lbException3;
        private Label lbException7;
        private Label lbException2;
        private Label lbException6;
        private Label lbException1;
        private Label lbSettingPrompt;
        private ToolStripMenuItem tsMenuItemOpenOneComm;
        private ToolStripComboBox tsCbbSelectedChannel;
        private ToolStripMenuItem tsMenuItemOpenSelectedChannel;
        private ToolStripMenuItem tsMenuItemCloseSelectedChannel;
        private Button btnActivate;
        private GroupBox groupBox1;
        private TextBox txtEquipmentName;
        private Button btnSetBasicSetting;
        private Label label82;
        private TextBox txtSoftwareName;
        private Label label83;
        private GroupBox groupBox2;
        private CheckBox ckbShowPassGas;
        private CheckBox ckbShowFocusMirror;
        private CheckBox ckbShowCuttingGas;
        private CheckBox ckbShowRisingTemperature;
        private CheckBox ckbShowDownCollimationMirror;
        private CheckBox ckbShowUpCollimationMirror;
        private CheckBox ckbShowDownProtectMirror;
        private CheckBox ckbShowUpProtectMirror;
        private Button btnSetShowedParam;
        private System.Windows.Forms.Timer timer2;
        private GroupBox groupBox3;
        private CheckBox ckbSaveTestValue;
        private Button btnSetLogSetting;
        private CheckBox ckbSaveHexValue;
        private GroupBox groupBox4;
        private TextBox txtThresholdWarning;
        private TextBox txtThresholdStop;
        private ComboBox cbbThresholdSelect;
        private Label label84;
        private Button btnSetThresholdSetting;
        private Label label86;
        private Label label85;
        private ComboBox cbbComName_Thres;
        private Label label87;
        private Button btnWriteThreshold;
        private ComboBox cbbProtocolSelect;
        private Label label90;
        private Button btnSearchThreshold;

        /// <summary>
        /// InitializeComponent creates every control declared above, so no method here that touches
        /// a control may run before it.
        /// </summary>
        public MainForm()
        {
            InitializeComponent();
        }


        #region "-------------------- 网络与授权验证 ---------------------------"

        /// <summary>
        /// Returns true only if an Ethernet adapter has at least one DHCP server address and a DNS
        /// suffix equal to the fixed string below. Wireless and other adapter types are not
        /// examined, and neither are Ethernet adapters without a DHCP server.
        /// </summary>
        private bool GetNetwork()
        {
            bool bExist = false;

            IPGlobalProperties PropertiesOne = IPGlobalProperties.GetIPGlobalProperties();
            NetworkInterface[] adapters = NetworkInterface.GetAllNetworkInterfaces();//获取计算机中所有网络适配器
            foreach (NetworkInterface adapter in adapters)
            {
                if (adapter.NetworkInterfaceType == NetworkInterfaceType.Ethernet)//网卡类型为以太网
                {
                    IPInterfaceProperties IPproperties = adapter.GetIPProperties();//获取IP信息
                    // Adapters with no DHCP server address are skipped before their DNS suffix is
                    // read.
                    if (IPproperties.DhcpServerAddresses.Count == 0)//是否存在DHCP服务器
                    {
                        continue;
                    }
                    // The comparison is exact and case-sensitive, because it uses the string ==
                    // operator.
                    if (IPproperties.DnsSuffix == "corp.example")//DNS附加域名是否存在
                    {
                        bExist = true;
                        // The break below stops the loop at the first match, so this tag is
                        // appended to the title at most once per call; calling the method again
                        // appends it again.
                        this.Text += "[内部使用版]";
                        break;
                    }
                }
            }
            // False when no adapter qualifies; in that case the title is left unchanged.
            return bExist;
        }
        /// <summary>
        /// 显示使用内存
        /// </summary>
        private void GetUsageMemory()
        {
            // The memory figure is shown with F0 formatting, but the colour compares the unrounded
            // value. For example, 99.6 displays as "100Mb" yet stays green because 99.6 < 100.
            double dUsageMemory = standard.GetSoftMemoryUsage();
            tsMenuItemMemoryUsage.Text = "内存占用:" + dUsageMemory.ToString("F0") + "Mb";

            // Colour bands: below 100 is green, 100 up to but not including 800 is yellow, and 800
            // or more is red. For example, 799.9 is yellow and 800.0 is red.
            if (dUsageMemory < 100)
                tsMenuItemMemoryUsage.BackColor = Color.LawnGreen;
            else if (dUsageMemory >= 100 && dUsageMemory < 800)
                tsMenuItemMemoryUsage.BackColor = Color.Yellow;
            else
                tsMenuItemMemoryUsage.BackColor = Color.Red;
        }
        /// <summary>
        /// Builds the machine serial by joining the PC serial and then the CPU serial, and compares
        /// it with the string stored in the system ini file. Exactly one of three title tags is
        /// appended on each call, and only an exact match returns true.
        /// </summary>
        private bool CheckSerialNum()
        {
            // The order matters: the stored value must hold the PC serial followed by the CPU
            // serial, with nothing between them. If the parts were swapped, the comparison would
            // fail.
            string strSerial = standard.GetPcSerialNumber() + standard.GetCpuSerialNum();
            // LoadIniParam returns an object, and its ToString result is what gets compared; the
            // section and key strings are passed exactly as written.
            string strSerialFromFile =
                iniFileSys.LoadIniParam(eDataType.NoneType, 0, "1111", "11", "").ToString();

            // An empty stored value is treated as "not activated" and is checked before the
            // comparison. As a result, an empty machine serial can never count as a match.
            if (strSerialFromFile == "")
            {
                this.Text += "[未激活]";
                return false;
            }
            else if (strSerial == strSerialFromFile)
            {
                this.Text += "[正式版]";
                return true;
            }
            else if (strSerial != strSerialFromFile)
            {
                // The stored value is present but differs from this machine's serial, for example
                // a value copied from another computer.
                this.Text += "[序列号错误]";
                return false;
            }
            return false;
        }
        /// <summary>
        /// 网络与授权验证的整合
        /// </summary>
        private void CheckValidity()
        {
            // Combines the two checks. A true result from either one leaves the window usable, and
            // a false result from both locks it.
            bool bResult = false;
            // The || style short-circuit means that when GetNetwork succeeds, CheckSerialNum is
            // never called. The title then carries only the network tag, and the ini file is not
            // read.
            if (GetNetwork())
                bResult = true;
            else if (CheckSerialNum())
                bResult = true;
            // Neither check passed. The tab control and the top menu are disabled as a whole,
            // which disables every control inside them, while the activate button stays visible
            // and enabled.
            if (!bResult)
            {
                btnActivate.Visible = true;
                TC_MainControl.Enabled = false;
                menuStripTop.Enabled = false;
                btnActivate.Enabled = true;
                
            }
        }

        #endregion "-------------------------------------------------------------"



        /// <summary>
        /// 异常数据提示的显示和隐藏
        /// </summary>
        private void ShowAllExceptionlabel()
        {
            // Each label is changed only when its Visible state differs from the wanted one.
            if (!this.lbException1.Visible)
                this.lbException1.Visible = true;
            if (!this.lbException2.Visible)
                this.lbException2.Visible = true;
            if (!this.lbException3.Visible)
                this.lbException3.Visible = true;
            if (!this.lbException4.Visible)
                this.lbException4.Visible = true;
            if (!this.lbException5.Visible)
                this.lbException5.Visible = true;
            if (!this.lbException6.Visible)
                this.lbException6.Visible = true;
            if (!this.lbException7.Visible)
                this.lbException7.Visible = true;
            if (!this.lbException8.Visible)
                this.lbException8.Visible = true;
            if (!this.lbException9.Visible)
                this.lbException9.Visible = true;
            if (!this.lbException10.Visible)
                this.lbException10.Visible = true;
        }
        /// <summary>
        /// Reverses ShowAllExceptionlabel. It clears all ten labels at once, whatever state each
        /// one is in.
        /// </summary>
        private void HideAllExceptionlabel()
        {
            if (this.lbException1.Visible)
                this.lbException1.Visible = false;
            if (this.lbException2.Visible)
                this.lbException2.Visible = false;
            if (this.lbException3.Visible)
                this.lbException3.Visible = false;
            if (this.lbException4.Visible)
                this.lbException4.Visible = false;
            if (this.lbException5.Visible)
                this.lbException5.Visible = false;
            if (this.lbException6.Visible)
                this.lbException6.Visible = false;
            if (this.lbException7.Visible)
                this.lbException7.Visible = false;
            if (this.lbException8.Visible)
                this.lbException8.Visible = false;
            if (this.lbException9.Visible)
                this.lbException9.Visible = false;
            if (this.lbException10.Visible)
                this.lbException10.Visible = false;
        }
        /// <summary>
        /// Index 0 to 9 selects lbException1 to lbException10. Any other index falls to the default
        /// case and changes nothing.
        /// </summary>
        private void SetSpecificExLabel(int Index, bool Status)
        {
            switch (Index)
            {
                case 0:
                    // Checking Visible first skips the call when the label already has the wanted
                    // state. This method runs on the refresh thread, and the change goes through
                    // callControls.SetLabelVisible instead of setting Visible directly.
                    if (this.lbException1.Visible != Status)
                        callControls.SetLabelVisible(lbException1, Status);
                    break;
                case 1:
                    if (this.lbException2.Visible != Status)
                        callControls.SetLabelVisible(lbException2, Status); break;
                case 2:
                    if (this.lbException3.Visible != Status)
                        callControls.SetLabelVisible(lbException3, Status); break;
                case 3:
                    if (this.lbException4.Visible != Status)
                        callControls.SetLabelVisible(lbException4, Status); break;
                case 4:
                    if (this.lbException5.Visible != Status)
                        callControls.SetLabelVisible(lbException5, Status);
                    break;
                case 5:
                    if (this.lbException6.Visible != Status)
                        callControls.SetLabelVisible(lbException6, Status);
                    break;
                case 6:
                    if (this.lbException7.Visible != Status)
                        callControls.SetLabelVisible(lbException7, Status); break;
                case 7:
                    if (this.lbException8.Visible != Status)
                        callControls.SetLabelVisible(lbException8, Status); break;
                case 8:
                    if (this.lbException9.Visible != Status)
                        callControls.SetLabelVisible(lbException9, Status);
                    break;
                case 9:
                    if (this.lbException10.Visible != Status)
                        callControls.SetLabelVisible(lbException10, Status);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Counts one-second passes with no data for one group and raises its exception label after
        /// ten of them. Only true is ever passed here, so a shown label stays shown until
        /// HideAllExceptionlabel or a false call clears it.
        /// </summary>
        private void RefreshExLabel(int Index)
        {
            // A set bIsReceived restarts the count and is cleared, so the count runs from the last
            // data.
            if (!allParams.bIsReceived[Index])
            {
                // Each call adds one. Because RefreshAllExLabel sleeps 1000 ms between passes, the
                // count roughly equals the number of seconds since data last arrived.
                allParams.nNoDataCount[Index]++;
                // Example: with no data at all, passes 1 to 9 raise the count to 9, and pass 10
                // reaches 10, shows the label and resets the count to 0. The cycle then repeats
                // every ten passes, and each later true call does nothing because the label is
                // already visible.
                if (allParams.nNoDataCount[Index] >= 10)
                {
                    this.SetSpecificExLabel(Index, true);
                    allParams.nNoDataCount[Index] = 0;
                }
            }
            else if (allParams.bIsReceived[Index])
            {
                // Data arrived since the last pass. This branch is always taken when the first one
                // is not. Resetting the count here means ten further empty passes are needed
                // before the label shows.
                allParams.nNoDataCount[Index] = 0;
                allParams.bIsReceived[Index] = false;
            }
        }
        /// <summary>
        /// Worker loop run on tdLabelThread. Each pass checks the groups in index order 0 to 9 and
        /// then sleeps for one second, so a pass takes a little over one second.
        /// </summary>
        private void RefreshAllExLabel()
        {
            // bIsRefresh is checked only at the top of each pass. A pass already in progress
            // finishes all ten checks and its sleep before the loop ends.
            while (bIsRefresh)
            {
                this.RefreshExLabel(0);
                this.RefreshExLabel(1);
                this.RefreshExLabel(2);
                this.RefreshExLabel(3);
                this.RefreshExLabel(4);
                this.RefreshExLabel(5);
                this.RefreshExLabel(6);
                this.RefreshExLabel(7);
                this.RefreshExLabel(8);
                this.RefreshExLabel(9);
                Thread.Sleep(1000);
            }
        }
        /// <summary>
        /// The flag is set before Start so that the new thread's first check of bIsRefresh sees
        /// true; if the order were reversed, the loop could exit immediately.
        /// </summary>
        private void StartRefreshExThread()
        {
            // A Thread created this way is a foreground thread by default. The process therefore
            // stays alive until bIsRefresh is cleared and RefreshAllExLabel returns.
            tdLabelThread = new Thread(new ThreadStart(RefreshAllExLabel));//异常数据历史锁定
            bIsRefresh = true;
            tdLabelThread.Start();
        }
        /// <summary>
        /// Stops the refresh loop by clearing its flag and does not wait for the thread to finish.
        /// The loop ends on its next check, which can be up to about one second later.
        /// </summary>
        private void CloseRefreshExThread()
        {
            bIsRefresh = false;
            // Dropping the reference does not stop a running thread. Only the cleared flag ends
            // the loop.
            tdLabelThread = null;
            GC.Collect();
        }

        /// <summary>
        /// 在byte[]后添加byte
        /// </summary>
        /// <param name="btCommand">byte[]</param>
        /// <param name="btEnd">byte</param>
        private byte[] AddByteEnd(byte[] btCommand, byte btEnd)
        {
            // Copies the input into a new array one element longer and puts btEnd in the last
            // slot. For example, {0x01, 0x02} with 0x0D gives {0x01, 0x02, 0x0D}, and an empty
            // array gives {0x0D}. A null input makes Count() throw ArgumentNullException.
            byte[] btFinal = new byte[btCommand.Count() + 1];
            for (int i = 0; i < btCommand.Count(); i++)
            {
                btFinal[i] = btCommand[i];
            }
            // The last index is the length minus one, which is the slot left free by the copy loop
            // above.
            btFinal[btFinal.Count() - 1] = btEnd;
            return btFinal;
        }

        /// <summary>
        /// 创建日志保存任务
        /// </summary>
        /// <param name="strContent">内容</param>
        /// <param name="Index">索引</param>
        /// <param name="strName">通道名</param>
        private Task CreateLogSavingTask(string strContent, int Index, string strName)
        {
            // new Task creates the task without starting it, so nothing is written until
            // RunLogSavingTask starts it. The lambda captures the three arguments, and the written
            // line is the name, a colon and the content; for example, "CH1" and "7F" give
            // "CH1:7F".
            Task LogSavingTask = new Task(() => { LogOperation.WriteAllLog(strName + ":" + strContent, Color.Black, false, true, Index); });
            return LogSavingTask;
        }
        /// <summary>
        /// 执行日志保存任务
        /// </summary>
        private void RunLogSavingTask(List<Task> LogSavingTasks)
        {
            // An empty list returns at once, so no task is started.
            if (LogSavingTasks.Count == 0)
                return;
            // Tasks run strictly one after another in list order, because each one is waited on
            // before the next starts. The caller is blocked until the last one finishes.
            foreach (var v in LogSavingTasks)
            {
                // Start throws InvalidOperationException for a task that has already been started.
                // If a task throws, Wait throws AggregateException, and the remaining tasks in the
                // list are not started.
                v.Start();
                v.Wait();
            }
        }
    }
}
