/*
 * Builds the main form's settings pages from an INI file, writes edits back to it, and handles the
 * form's lifecycle, menu and button events. Load methods read INI keys into the shared allParams
 * arrays and the combo boxes, text boxes and checkboxes. Save methods take values from those
 * controls and write them to the same sections and keys. The equipment name must be loaded before
 * the name lists are built, and the name and number lists must be filled before saved indices are
 * assigned, because a ComboBox throws on an index outside its items. Ten channels are assumed
 * throughout: ten groups, checkboxes, serial parameter slots and communication objects.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using NetStandardOperation;
using NetIniFileOperation;
using NetCommunication;
using NetCommunication.SerialPorts;
using NetFormAutoSizeOperation;

namespace IntelligentSoftware
{
    public partial class MainForm : Form
    {
        #region MEMBER FUNCTION
        /// <summary>
        /// 初始化串口名称参数
        /// </summary>
        private void InitializeComNum()
        {
            // The saved range is shown in the text boxes and then parsed back, so the boxes and
            // the list always start out matching. With no saved keys, both ends are 0 and the list
            // holds just "COM0".
            txtComNumStart.Text = iniFile.LoadIniParam(eDataType.Int, 0, "ComNumRange", "Start", 0).ToString();
            txtComNumEnd.Text = iniFile.LoadIniParam(eDataType.Int, 0, "ComNumRange", "End", 0).ToString();

            int Start = int.Parse(txtComNumStart.Text);
            int End = int.Parse(txtComNumEnd.Text);

            cbbComNum.Items.Clear();
            // The range is inclusive. For example, Start 3 and End 22 give the twenty entries
            // "COM3" to "COM22".
            for (int configPortNum = Start; configPortNum <= End; configPortNum++)
            {
                cbbComNum.Items.Add(string.Format("COM{0}", configPortNum));
            }
        }

        /// <summary>
        /// 初始化设备名称参数
        /// </summary>
        private void InitializeComName()
        {
            // Each name is the equipment name followed directly by a number.
            // allParams.strEquipmentName must already be loaded, or every entry is built from its
            // earlier value.
            txtComNameStart.Text = iniFile.LoadIniParam(eDataType.Int, 0, "ComNameRange", "Start", 0).ToString();
            txtComNameEnd.Text = iniFile.LoadIniParam(eDataType.Int, 0, "ComNameRange", "End", 0).ToString();
            int Start = int.Parse(txtComNameStart.Text);
            int End = int.Parse(txtComNameEnd.Text);

            cbbComName.Items.Clear();
            tsCbbSelectedChannel.Items.Clear();
            cbbComName_Thres.Items.Clear();
            // Gives each name its 0-based position in the range. With Start 5, the name ending in
            // 5 maps to 0 and the one ending in 14 maps to 9, which matches the channel indices
            // used elsewhere.
            int EquipDicSub = 0;
            for (int configPortNum = Start; configPortNum <= End; configPortNum++)
            {
                // The channel-parameter, threshold and toolbar lists get the same items in the
                // same order, so one SelectedIndex means the same channel in all three.
                cbbComName.Items.Add(string.Format("{0}{1}", allParams.strEquipmentName, configPortNum));
                cbbComName_Thres.Items.Add(string.Format("{0}{1}", allParams.strEquipmentName, configPortNum));
                tsCbbSelectedChannel.Items.Add(string.Format("{0}{1}", allParams.strEquipmentName, configPortNum));
                DicEquipIndex.Add(string.Format("{0}{1}", allParams.strEquipmentName, configPortNum), EquipDicSub);
                EquipDicSub++;
            }
            // Only Start is passed, because the ten group and checkbox captions are numbered
            // upward from it. This matches a range of exactly ten names.
            SetGbText(Start);
            SetCheckboxText(Start);
        }

        /// <summary>
        /// 初始化各通道Com口的通讯对象
        /// </summary>
        private void InitializeCommObjects()
        {
            // Builds one communication object per channel from whatever is in serialPortParams at
            // call time. LoadAllCutterCommParam has to fill those slots first for the objects to
            // carry the saved settings. The value 100 is passed through unchanged.
            for (int i = 0; i < 10; i++)
            {
                allParams.serialPortObjects[i] = new SerialPortObject(allParams.serialPortParams[i], 100);
            }
        }

        /// <summary>
        /// 添加串口名称
        /// </summary>
        private void AddComNum()
        {
            // An empty box leaves the list and the saved range as they are, with no message. Any
            // other text must be an integer, because int.Parse throws on anything else.
            if ((txtComNumEnd.Text == "") || (txtComNumStart.Text == ""))
            {
                return;
            }
            int Start = int.Parse(txtComNumStart.Text);
            int End = int.Parse(txtComNumEnd.Text);
            // Exactly twenty port numbers are required. For example, Start 1 and End 20 pass,
            // while Start 1 and End 10 are refused and nothing is changed or saved.
            if (End - Start != 19)
            {
                MessageBox.Show("无效值!\nInvalid value!", "Warning");
                return;
            }

            cbbComNum.Items.Clear();
            for (int configPortNum = Start; configPortNum <= End; configPortNum++)
            {
                cbbComNum.Items.Add(string.Format("COM{0}", configPortNum));
            }

            //save parameter
            iniFile.SaveIniParam(eDataType.Int, 0, "ComNumRange", "Start", int.Parse(txtComNumStart.Text));
            // The range is saved only after the list is rebuilt, so a refused range never reaches
            // the INI file.
            iniFile.SaveIniParam(eDataType.Int, 0, "ComNumRange", "End", int.Parse(txtComNumEnd.Text));
        }

        /// <summary>
        /// 添加设备名称
        /// </summary>
        private void AddComName()
        {
            // Works like AddComNum, but for equipment names. It does not touch DicEquipIndex,
            // which keeps the positions filled by InitializeComName.
            if ((txtComNameEnd.Text == "") || (txtComNameStart.Text == ""))
            {
                return;
            }
            int Start = int.Parse(txtComNameStart.Text);
            int End = int.Parse(txtComNameEnd.Text);
            // Exactly ten names are required, one per channel. For example, Start 1 and End 10
            // pass.
            if (End - Start != 9)
            {
                MessageBox.Show("无效值!\nInvalid value!", "Warning");
                return;
            }
            // All three lists are cleared and refilled together so their indices stay aligned.
            cbbComName.Items.Clear();
            tsCbbSelectedChannel.Items.Clear();
            cbbComName_Thres.Items.Clear();
            for (int configPortNum = Start; configPortNum <= End; configPortNum++)
            {
                cbbComName.Items.Add(string.Format("{0}{1}", allParams.strEquipmentName, configPortNum));
                tsCbbSelectedChannel.Items.Add(string.Format("{0}{1}", allParams.strEquipmentName, configPortNum));
                cbbComName_Thres.Items.Add(string.Format("{0}{1}", allParams.strEquipmentName, configPortNum));
            }

            //SetGroupText
            SetGbText(Start);
            SetCheckboxText(Start);

            //save parameter
            iniFile.SaveIniParam(eDataType.Int, 0, "ComNameRange", "Start", int.Parse(txtComNameStart.Text));
            iniFile.SaveIniParam(eDataType.Int, 0, "ComNameRange", "End", int.Parse(txtComNameEnd.Text));
        }

        /// <summary>
        /// 设置分合闸检测模型界面名称
        /// </summary>
        /// <param name="Start"></param>
        private void SetGbText(int Start)
        {
            // Each caption uses the next number, with a space after the name. For example, name
            // "Equipment" and Start 5 give "Equipment 5" to "Equipment 14". The combo-box items
            // have no space, so captions and list items differ in text even for the same channel.
            int count = Start;
            GB_Cutter1.Text = string.Format("{0} {1}", allParams.strEquipmentName, count++);
            GB_Cutter2.Text = string.Format("{0} {1}", allParams.strEquipmentName, count++);
            GB_Cutter3.Text = string.Format("{0} {1}", allParams.strEquipmentName, count++);
            GB_Cutter4.Text = string.Format("{0} {1}", allParams.strEquipmentName, count++);
            GB_Cutter5.Text = string.Format("{0} {1}", allParams.strEquipmentName, count++);
            GB_Cutter6.Text = string.Format("{0} {1}", allParams.strEquipmentName, count++);
            GB_Cutter7.Text = string.Format("{0} {1}", allParams.strEquipmentName, count++);
            GB_Cutter8.Text = string.Format("{0} {1}", allParams.strEquipmentName, count++);
            GB_Cutter9.Text = string.Format("{0} {1}", allParams.strEquipmentName, count++);
            GB_Cutter10.Text = string.Format("{0} {1}", allParams.strEquipmentName, count++);
        }

        /// <summary>
        /// 设置分合闸检测模型界面名称
        /// </summary>
        /// <param name="Start"></param>
        private void SetCheckboxText(int Start)
        {
            // Uses the same numbering as SetGbText, so each checkbox caption matches the group
            // caption of the same channel.
            int count = Start;
            ckbEnableCutter1.Text = string.Format("{0} {1}", allParams.strEquipmentName, count++);
            ckbEnableCutter2.Text = string.Format("{0} {1}", allParams.strEquipmentName, count++);
            ckbEnableCutter3.Text = string.Format("{0} {1}", allParams.strEquipmentName, count++);
            ckbEnableCutter4.Text = string.Format("{0} {1}", allParams.strEquipmentName, count++);
            ckbEnableCutter5.Text = string.Format("{0} {1}", allParams.strEquipmentName, count++);
            ckbEnableCutter6.Text = string.Format("{0} {1}", allParams.strEquipmentName, count++);
            ckbEnableCutter7.Text = string.Format("{0} {1}", allParams.strEquipmentName, count++);
            ckbEnableCutter8.Text = string.Format("{0} {1}", allParams.strEquipmentName, count++);
            ckbEnableCutter9.Text = string.Format("{0} {1}", allParams.strEquipmentName, count++);
            ckbEnableCutter10.Text = string.Format("{0} {1}", allParams.strEquipmentName, count++);
        }

        /// <summary>
        /// 获取是否使能单个检测通道
        /// </summary>
        private void GetCuttersEnabled()
        { 
            // Slot i holds checkbox i+1. This file never reads past index 9.
            allParams.bCuttersEnabled[0] = ckbEnableCutter1.Checked;
            allParams.bCuttersEnabled[1] = ckbEnableCutter2.Checked;
            allParams.bCuttersEnabled[2] = ckbEnableCutter3.Checked;
            allParams.bCuttersEnabled[3] = ckbEnableCutter4.Checked;
            allParams.bCuttersEnabled[4] = ckbEnableCutter5.Checked;
            allParams.bCuttersEnabled[5] = ckbEnableCutter6.Checked;
            allParams.bCuttersEnabled[6] = ckbEnableCutter7.Checked;
            allParams.bCuttersEnabled[7] = ckbEnableCutter8.Checked;
            allParams.bCuttersEnabled[8] = ckbEnableCutter9.Checked;
            allParams.bCuttersEnabled[9] = ckbEnableCutter10.Checked;
        }

        /// <summary>
        /// 设置是否使能单个检测通道
        /// </summary>
        private void SetCuttersEnabled()
        {
            // Mirrors GetCuttersEnabled slot for slot, so loading and saving map the same checkbox
            // to the same slot.
            ckbEnableCutter1.Checked = allParams.bCuttersEnabled[0];
            ckbEnableCutter2.Checked = allParams.bCuttersEnabled[1];
            ckbEnableCutter3.Checked = allParams.bCuttersEnabled[2];
            ckbEnableCutter4.Checked = allParams.bCuttersEnabled[3];
            ckbEnableCutter5.Checked = allParams.bCuttersEnabled[4];
            ckbEnableCutter6.Checked = allParams.bCuttersEnabled[5];
            ckbEnableCutter7.Checked = allParams.bCuttersEnabled[6];
            ckbEnableCutter8.Checked = allParams.bCuttersEnabled[7];
            ckbEnableCutter9.Checked = allParams.bCuttersEnabled[8];
            ckbEnableCutter10.Checked = allParams.bCuttersEnabled[9];
        }

        /// <summary>
        /// 保存单个检测通道是否使能参数
        /// </summary>
        private void SaveCuttersEnabledParameters()
        {
            // The checkboxes are copied into the array first, so the loop below saves what is on
            // screen, not earlier in-memory values.
            GetCuttersEnabled();//加载界面参数
            for (int i = 0; i < allParams.bCuttersEnabled.Count(); i++)
            {
                // Keys are 1-based: slot 0 is saved under key "1" in section "CuttersEnabled".
                iniFile.SaveIniParam(eDataType.Bool, 0, "CuttersEnabled",
                    string.Format("{0}", (i + 1)), allParams.bCuttersEnabled[i]);
            }
        }

        /// <summary>
        /// 加载单个检测通道是否使能参数
        /// </summary>
        private void LoadCuttersEnabledParameters()
        {
            for (int i = 0; i < allParams.bCuttersEnabled.Count(); i++)
            {
                // A missing key loads as false, so every channel starts disabled until it is
                // enabled and saved.
                allParams.bCuttersEnabled[i] = (bool)iniFile.LoadIniParam(eDataType.Bool,
                    0, "CuttersEnabled", string.Format("{0}", (i + 1)), false);
            }
            // Updates the checkboxes only after all slots are read, so the screen shows the
            // complete loaded state.
            SetCuttersEnabled();
        }

        /// <summary>
        /// 设置单通道“com口通讯参数”参数
        /// </summary>
        private void SetCutterCommParam(int CutterNum)
        {
            // StopBits index 0 to 2 maps to One, OnePointFive and Two. Any other index, including
            // -1 for no selection, leaves None.
            eStopBits eStop = eStopBits.None;
            switch (cbbStopBits.SelectedIndex)
            {
                case 0: eStop = eStopBits.One; break;
                case 1: eStop = eStopBits.OnePointFive; break;
                case 2: eStop = eStopBits.Two; break;
            }

            // Parity index 0 to 2 maps to None, Odd and Even. Any other index also leaves None.
            eParity ePari = eParity.None;
            switch (cbbParity.SelectedIndex)
            {
                case 0: ePari = eParity.None; break;
                case 1: ePari = eParity.Odd; break;
                case 2: ePari = eParity.Even; break;
            }
            //串口参数
            var serialPortParam = new stSerialPortParam
            {
                ComName = cbbComName.SelectedItem.ToString(), //COM口名称
                ComNum = cbbComNum.SelectedItem.ToString(), //COM口端口
                BaudRate = Convert.ToInt32(cbbBaudRate.SelectedItem.ToString()), //波特率
                DataBits = Convert.ToInt32(cbbDataBits.SelectedItem.ToString()), //数据位
                StopBits = eStop, //停止位
                Parity = ePari, //校验方式

                DecodeRecvByteEvent = new RecvByteInfoDelegate(DecRecvbtEvent), //解码字节函数
                StatusEvent = new StatusChangeDelegate(StatusEvent),//串口通讯状态
                //串口状态

                StatusIndex = cbbComName.SelectedIndex,

            };
            // Snapshots the shared combo boxes into channel CutterNum's slot. The name, number,
            // baud-rate and data-bits lists must all have a selection, because
            // SelectedItem.ToString() on a missing selection throws. StatusIndex takes the
            // selected name's index, not CutterNum.
            allParams.serialPortParams[CutterNum] = serialPortParam;
        }

        /// <summary>
        /// 保存单通道“com口通讯参数”参数
        /// </summary>
        private void SaveCutterCommParam()
        {
            // Without a selected name there is no section to write to, so nothing is saved.
            if (cbbComName.SelectedItem == null)
            {
                MessageBox.Show("请选择一个串口名称!\nPlease select one of COM names!", "Warning");
                return;
            }
            //index设置
            int index = cbbComName.SelectedIndex;
            // The section comes from the selected name's position, not a separate channel number.
            // For example, selecting the third name writes section "Cutter3ComComm" with Name = 2.
            // So each name owns one section, and the Name key holds that section's own index.
            iniFile.SaveIniParam(eDataType.Int, 0, string.Format("Cutter{0}ComComm", index + 1), "Name", cbbComName.SelectedIndex);
            iniFile.SaveIniParam(eDataType.Int, 0, string.Format("Cutter{0}ComComm", index + 1), "Num", cbbComNum.SelectedIndex);
            iniFile.SaveIniParam(eDataType.Int, 0, string.Format("Cutter{0}ComComm", index + 1), "BaudRate", cbbBaudRate.SelectedIndex);
            iniFile.SaveIniParam(eDataType.Int, 0, string.Format("Cutter{0}ComComm", index + 1), "DataBits", cbbDataBits.SelectedIndex);
            iniFile.SaveIniParam(eDataType.Int, 0, string.Format("Cutter{0}ComComm", index + 1), "StopBits", cbbStopBits.SelectedIndex);
            // Stores list indices rather than values. Reloading is only correct while the
            // baud-rate, data-bits, stop-bits and parity lists keep the same items in the same
            // order.
            iniFile.SaveIniParam(eDataType.Int, 0, string.Format("Cutter{0}ComComm", index + 1), "Parity", cbbParity.SelectedIndex);
        }

        /// <summary>
        /// 加载单通道“com口通讯参数”参数
        /// </summary>
        private void LoadOneCutterCommParam(int CutterNum)
        {
            // Called when the selected name changes, with the name's index as CutterNum. The name
            // box itself is not set here, which avoids re-raising its change event. Missing keys
            // select the first item of each list.
            cbbComNum.SelectedIndex = (int)iniFile.LoadIniParam(eDataType.Int, 0, string.Format("Cutter{0}ComComm", CutterNum + 1), "Num", 0);
            cbbBaudRate.SelectedIndex = (int)iniFile.LoadIniParam(eDataType.Int, 0, string.Format("Cutter{0}ComComm", CutterNum + 1), "BaudRate", 0);
            cbbDataBits.SelectedIndex = (int)iniFile.LoadIniParam(eDataType.Int, 0, string.Format("Cutter{0}ComComm", CutterNum + 1), "DataBits", 0);
            cbbStopBits.SelectedIndex = (int)iniFile.LoadIniParam(eDataType.Int, 0, string.Format("Cutter{0}ComComm", CutterNum + 1), "StopBits", 0);
            cbbParity.SelectedIndex = (int)iniFile.LoadIniParam(eDataType.Int, 0, string.Format("Cutter{0}ComComm", CutterNum + 1), "Parity", 0);
        }

        /// <summary>
        /// 加载所有通道“com口通讯参数”参数
        /// </summary>
        private void LoadAllCutterCommParam()
        {
            // All ten channels are read through the same shared combo boxes, and each is captured
            // by SetCutterCommParam(i) before the next channel overwrites them. The loop is why
            // those boxes end up showing channel 10's settings.
            for (int i = 0; i < 10; i++)
            {
                // A channel with no saved section takes its own name, as a save would store it,
                // where the name list has one.
                cbbComName.SelectedIndex = (int)iniFile.LoadIniParam(eDataType.Int, 0, string.Format("Cutter{0}ComComm", i + 1), "Name", i < cbbComName.Items.Count ? i : 0);
                // Setting the name above raises cbbComName_SelectedIndexChanged, which already
                // loads the section for that name index. These lines then set the values again
                // from section i+1, so channel i's own section decides the result.
                cbbComNum.SelectedIndex = (int)iniFile.LoadIniParam(eDataType.Int, 0, string.Format("Cutter{0}ComComm", i + 1), "Num", 0);
                cbbBaudRate.SelectedIndex = (int)iniFile.LoadIniParam(eDataType.Int, 0, string.Format("Cutter{0}ComComm", i + 1), "BaudRate", 0);
                cbbDataBits.SelectedIndex = (int)iniFile.LoadIniParam(eDataType.Int, 0, string.Format("Cutter{0}ComComm", i + 1), "DataBits", 0);
                cbbStopBits.SelectedIndex = (int)iniFile.LoadIniParam(eDataType.Int, 0, string.Format("Cutter{0}ComComm", i + 1), "StopBits", 0);
                cbbParity.SelectedIndex = (int)iniFile.LoadIniParam(eDataType.Int, 0, string.Format("Cutter{0}ComComm", i + 1), "Parity", 0);
                // The name index and parameters chosen for channel i are fixed here. Only after
                // this is serialPortParams[i] ready for InitializeCommObjects.
                SetCutterCommParam(i);
            }
        }

        /// <summary>
        /// 加载软件和设备名称配置
        /// </summary>
        private void LoadBasicSettingParam()
        {
            // Both names are read into allParams and the text boxes together, so the displayed
            // text starts out matching what is used to build the name lists.
            allParams.strSoftwareName = iniFile.LoadIniParam(eDataType.String, 0,
              "BasicSetting", "SoftwareName", "Northwind Intelligent Software").ToString();
            allParams.strEquipmentName = iniFile.LoadIniParam(eDataType.String, 0,
              "BasicSetting", "EquipmentName", "Equipment").ToString();
            txtSoftwareName.Text = allParams.strSoftwareName; 
            txtEquipmentName.Text = allParams.strEquipmentName;
            // Assigning the index raises cbbProtocolSelect_SelectedIndexChanged, which sets up the
            // threshold controls for the loaded protocol. The saved index must exist in the list,
            // or the assignment throws.
            cbbProtocolSelect.SelectedIndex= (int)iniFile.LoadIniParam(eDataType.Int, 0, 
                "ThresholdProtocol", "Type", 0);
        }

        /// <summary>
        /// Saves the text boxes directly and leaves allParams unchanged. The names already in use,
        /// and the lists built from them, change only when the settings are loaded again.
        /// </summary>
        private void SaveBasicSettingParam()
        {
            iniFile.SaveIniParam(eDataType.String, 0, "BasicSetting", "SoftwareName", txtSoftwareName.Text);
            iniFile.SaveIniParam(eDataType.String, 0, "BasicSetting", "EquipmentName", txtEquipmentName.Text);
        }

        /// <summary>
        /// 获取需要显示的参数
        /// </summary>
        private void GetShowedParam()
        {
            // Eight fixed display options. Slot order is the order used for the keys "1" to "8"
            // below.
            allParams.bIsShowedParam[0] = ckbShowUpProtectMirror.Checked;
            allParams.bIsShowedParam[1] = ckbShowUpCollimationMirror.Checked;
            allParams.bIsShowedParam[2] = ckbShowFocusMirror.Checked;
            allParams.bIsShowedParam[3] = ckbShowDownProtectMirror.Checked;
            allParams.bIsShowedParam[4] = ckbShowDownCollimationMirror.Checked;
            allParams.bIsShowedParam[5] = ckbShowPassGas.Checked;
            allParams.bIsShowedParam[6] = ckbShowCuttingGas.Checked;
            allParams.bIsShowedParam[7] = ckbShowRisingTemperature.Checked;
        }

        /// <summary>
        /// 设置需要显示的参数
        /// </summary>
        private void SetShowedParam()
        {
            // Mirrors GetShowedParam slot for slot.
            ckbShowUpProtectMirror.Checked = allParams.bIsShowedParam[0];
            ckbShowUpCollimationMirror.Checked = allParams.bIsShowedParam[1];
            ckbShowFocusMirror.Checked = allParams.bIsShowedParam[2];
            ckbShowDownProtectMirror.Checked = allParams.bIsShowedParam[3];
            ckbShowDownCollimationMirror.Checked = allParams.bIsShowedParam[4];
            ckbShowPassGas.Checked = allParams.bIsShowedParam[5];
            ckbShowCuttingGas.Checked = allParams.bIsShowedParam[6];
            ckbShowRisingTemperature.Checked = allParams.bIsShowedParam[7];
        }

        /// <summary>
        /// 保存显示界面的参数
        /// </summary>
        private void SaveShowedParamParameters()
        {
            // Copies the checkboxes into the array first, so the saved values are what is on
            // screen.
            GetShowedParam();//加载界面参数
            for (int i = 0; i < allParams.bIsShowedParam.Count(); i++)
            {
                iniFile.SaveIniParam(eDataType.Bool, 0, "ShowedParameter",
                    string.Format("{0}", (i + 1)), allParams.bIsShowedParam[i]);
            }
        }

        /// <summary>
        /// 加载显示界面的参数
        /// </summary>
        private void LoadShowedParamParameters()
        {
            for (int i = 0; i < allParams.bIsShowedParam.Count(); i++)
            {
                // A missing key loads as true, the opposite of the channel-enable default, so
                // every display option starts shown.
                allParams.bIsShowedParam[i] = (bool)iniFile.LoadIniParam(eDataType.Bool,
                    0, "ShowedParameter", string.Format("{0}", (i + 1)), true);
            }
            SetShowedParam();
        }

        /// <summary>
        /// 加载日志配置
        /// </summary>
        private void LoadLogSettingParam()
        {
            // Both flags are read before the checkboxes are set. Assigning Checked raises the
            // CheckedChanged handlers, which copy the same values back, so nothing changes.
            bIsSaveHexValue = (bool)iniFile.LoadIniParam(eDataType.Bool, 0,
                 "LogSetting", "SaveHexValue", false);
            bIsSavingTestData = (bool)iniFile.LoadIniParam(eDataType.Bool, 0,
                 "LogSetting", "SveTestData", false);
            ckbSaveHexValue.Checked = bIsSaveHexValue;
            ckbSaveTestValue.Checked = bIsSavingTestData;
        }

        /// <summary>
        /// 保存日志配置
        /// </summary>
        private void SaveLogSettingParam()
        {
            // Saves the in-memory flags. The checkbox handlers keep those flags in step with the
            // screen.
            iniFile.SaveIniParam(eDataType.Bool, 0, "LogSetting", "SaveHexValue", bIsSaveHexValue);
            iniFile.SaveIniParam(eDataType.Bool, 0, "LogSetting", "SveTestData", bIsSavingTestData);
        }

        /// <summary>
        /// 加载电流阈值配置
        /// </summary>
        /// <param name="ChannelIndex"></param>
        private void LoadPreSetThresholdParam(int ChannelIndex)
        {
            //加载配置
            for (int i = 0; i < 8; i++)
            {
                // ChannelIndex is the 0-based position in the threshold channel list, and i picks
                // one of eight slots. For example, channel 0, slot 3 reads key "3_Stop" in section
                // "0_PreSetThreshold". The arrays hold one channel at a time, so each call
                // replaces the previous channel's values.
                allParams.dPreSetThres_Stop[i] = (double)(iniFile.LoadIniParam(eDataType.Double, 0,
                       string.Format("{0}_PreSetThreshold", ChannelIndex), string.Format("{0}_Stop", i), 0));
                allParams.dPreSetThres_Warning[i] = (double)(iniFile.LoadIniParam(eDataType.Double, 0,
                       string.Format("{0}_PreSetThreshold", ChannelIndex), string.Format("{0}_Warning", i), 0));
            }
            // With no selection, the first threshold slot is picked so ThresholdIndex is always a
            // valid array index.
            if (cbbThresholdSelect.SelectedItem == null)
                cbbThresholdSelect.SelectedIndex = 0;
            // Shows only the selected slot. The other seven slots stay in the arrays for
            // cbbThresholdSelect_SelectedIndexChanged.
            int ThresholdIndex = cbbThresholdSelect.SelectedIndex;
            txtThresholdStop.Text = allParams.dPreSetThres_Stop[ThresholdIndex].ToString();
            txtThresholdWarning.Text = allParams.dPreSetThres_Warning[ThresholdIndex].ToString();
        }

        /// <summary>
        /// 保存电流阈值配置
        /// </summary>
        private void SavePreSetThresholdParam()
        {
            if (cbbComName_Thres.SelectedItem == null)
                return;
            // The channel and slot indices here must match those used by LoadPreSetThresholdParam,
            // so a saved value reloads under the same section and key.
            int ChannelIndex = cbbComName_Thres.SelectedIndex;
            int ThresholdIndex = cbbThresholdSelect.SelectedIndex;
            // Both texts are parsed before anything is stored, so either both values are kept and
            // saved or neither is.
            if (!double.TryParse(txtThresholdStop.Text, out double dStop) || !double.TryParse(txtThresholdWarning.Text, out double dWarning))
            {
                MessageBox.Show("请输入数字阈值!\nPlease enter numeric thresholds!", "Warning");
                return;
            }
            // Updates the in-memory copy as well as the file, so switching slots afterward shows
            // the new values without a reload.
            allParams.dPreSetThres_Stop[ThresholdIndex] = dStop;
            allParams.dPreSetThres_Warning[ThresholdIndex] = dWarning;
            iniFile.SaveIniParam(eDataType.Double, 0, string.Format("{0}_PreSetThreshold", ChannelIndex), string.Format("{0}_Stop", ThresholdIndex), allParams.dPreSetThres_Stop[ThresholdIndex]);
            iniFile.SaveIniParam(eDataType.Double, 0, string.Format("{0}_PreSetThreshold", ChannelIndex), string.Format("{0}_Warning", ThresholdIndex), allParams.dPreSetThres_Warning[ThresholdIndex]);
        }
        #endregion

        #region EVENT 
        /// <summary>
        /// Any exception during initialization or the validity check is shown in a message box and
        /// goes no further, so the form still opens.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            try
            {
                InitializeAll();//初始化界面参数
                CheckValidity();//验证有效性
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.ToString(), "Mainform_Load");
            }
        }

        private void MainForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // The timer is stopped first so its ticks do not run during the message-pumping wait
            // below.
            timer1.Enabled = false;
            // Channels opened with their refresh threads are closed and the threads told to stop.
            // The display thread's pending label updates are let through until it ends, before
            // the window goes.
            if (allParams.bRefreshing)
            {
                // A local copy of the thread reference is kept so the wait below watches the same
                // thread that was running when closing began.
                var refresh = tdDataRefresh;
                CloseAllComms();
                while (refresh.IsAlive)
                    Application.DoEvents();
            }
        }

        private void MainForm_SizeChanged(object sender, EventArgs e)
        {
            // Resizing is skipped while the window is minimized, so the controls are not rescaled
            // to a minimized window.
            if (WindowState != FormWindowState.Minimized)
            {
                // Scaling only starts once control layout information has been recorded. Before
                // that there is nothing to scale from.
                if (ControlsInfoCount > 0)
                {
                    autoSize.ControlsChangeInit(Controls["panelBG"]);
                    autoSize.ControlsChange(Controls["panelBG"]);
                }
            }
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            // Runs on the UI thread at the timer's interval, and only while timer1 is enabled.
            GetUsageMemory();//获取内存使用量
        }

        private void timer2_Tick(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// 打开所有通道
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tsMenuItemOpenAllChannels_Click(object sender, EventArgs e)
        {
            // The method name indicates that only enabled channels are opened. Which channels are
            // enabled comes from the saved checkbox states, not from whatever is on screen now.
            OpenAllEnabledComms();
        }

        /// <summary>
        /// 关闭所有通道
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tsMenuItemCloseAllChannels_Click(object sender, EventArgs e)
        {
            // Also called when the form closes, so this menu path and the closing path share one
            // shutdown routine.
            CloseAllComms();
        }

        /// <summary>
        /// 打开选中的通道
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tsMenuItemOpenSelectedChannel_Click(object sender, EventArgs e)
        {
            if (tsCbbSelectedChannel.SelectedItem == null)
            {
                MessageBox.Show("请先选择一个通道!\nPlease select one channel first!", "Warning");
                return;
            }
            // The toolbar list is filled in the same order as the channels, so its index is the
            // channel number passed on.
            OpenOneComm(tsCbbSelectedChannel.SelectedIndex);
        }

        /// <summary>
        /// 关闭选中的通道
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tsMenuItemCloseSelectedChannel_Click(object sender, EventArgs e)
        {
            if (tsCbbSelectedChannel.SelectedItem == null)
            {
                MessageBox.Show("请先选择一个通道!\nPlease select one channel first!", "Warning");
                return;
            }
            // Uses the same index mapping as the open handler.
            CloseOneComm(tsCbbSelectedChannel.SelectedIndex);
        }

        /// <summary>
        ///打开激活界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnActivate_Click(object sender, EventArgs e)
        {
            // The dialog is modal, so the main form waits until it closes.
            about.ShowDialog();
        }

        /// <summary>
        ///打开激活界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tsMenuItemAboutSoftware_Click(object sender, EventArgs e)
        {
            about.ShowDialog();
        }

        private void btnRefreshComNum_Click(object sender, EventArgs e)
        {
            // Validates, rebuilds and saves the port-number range. The inline comment names the
            // wrong list: this handles port numbers.
            AddComNum();//添加设备名称
        }

        private void btnRefreshComName_Click(object sender, EventArgs e)
        {
            // Rebuilds the three name lists and the captions, then saves the range.
            AddComName();//添加设备名称
        }

        private void cbbComName_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Shows the saved parameters for the newly selected name. An index of -1, when the
            // list is cleared, loads from section "Cutter0ComComm".
            LoadOneCutterCommParam(cbbComName.SelectedIndex);
        }

        private void brnSetCommParam_Click(object sender, EventArgs e)
        {
            SaveCutterCommParam();
            // The prompt label is shown after the call, whether or not a name was selected and
            // anything saved.
            lbSettingPrompt.Visible = true;
        }

        private void btnSetCommEnable_Click(object sender, EventArgs e)
        {
            // Only the INI file is written. The open channels and the communication objects keep
            // their settings until the next start reads the file again.
            SaveCuttersEnabledParameters();
            MessageBox.Show("重启后生效!\nTake effect after restart!", "PROMPT");
        }

        private void btnSetShowedParam_Click(object sender, EventArgs e)
        {
            // Same as above: the saved display choices are read only at start.
            SaveShowedParamParameters();
            MessageBox.Show("重启后生效!\nTake effect after restart!", "PROMPT");
        }

        private void btnSetBasicSetting_Click(object sender, EventArgs e)
        {
            // The new names go to the INI file. The lists and captions built from the old name
            // stay until restart.
            SaveBasicSettingParam();
            MessageBox.Show("重启后生效!\nTake effect after restart!", "PROMPT");
        }

        private void ckbSaveHexValue_CheckedChanged(object sender, EventArgs e)
        {
            // Takes effect right away in memory. It reaches the INI file only through
            // btnSetLogSetting.
            bIsSaveHexValue = ckbSaveHexValue.Checked;
        }

        private void ckbSaveTestValue_CheckedChanged(object sender, EventArgs e)
        {
            // Same as above, for the test-data flag.
            bIsSavingTestData = ckbSaveTestValue.Checked;
        }

        private void btnSetLogSetting_Click(object sender, EventArgs e)
        {
            // Writes the current in-memory flags, which the checkbox handlers keep in step with
            // the screen.
            SaveLogSettingParam();
        }

        private void cbbComName_Thres_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Reloads all eight slots for the newly chosen channel and shows the selected slot.
            LoadPreSetThresholdParam(cbbComName_Thres.SelectedIndex);
        }

        private void cbbThresholdSelect_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Reads the values cached by the last channel load, not the INI file. An index of -1
            // would fall outside the arrays.
            int index = cbbThresholdSelect.SelectedIndex;
            txtThresholdStop.Text = allParams.dPreSetThres_Stop[index].ToString();
            txtThresholdWarning.Text = allParams.dPreSetThres_Warning[index].ToString();
        }

        private void btnSetThresholdSetting_Click(object sender, EventArgs e)
        {
            SavePreSetThresholdParam();
        }

        /// <summary>
        /// 更改阈值参数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnWriteThreshold_Click(object sender, EventArgs e)
        {
            if (cbbComName_Thres.SelectedItem == null)
            {
                MessageBox.Show("请先选择通道!", "Warning");
                return;
            }
            if (cbbProtocolSelect.SelectedItem == null)
            {
                MessageBox.Show("请先选择协议!", "Warning");
                return;
            }
            // The channel is identified by its list text, the equipment name plus number, which
            // Sendbt receives as-is.
            string ComName = cbbComName_Thres.SelectedItem.ToString();
            // Chooses by item text, not index. Text "1" sends two commands and "2" sends one. Any
            // other text sends nothing, but the selected index is still saved below.
            switch(cbbProtocolSelect.SelectedItem.ToString())
            {
                case "1":
                    // The code strings and the numbers 170 and 187 are passed unchanged to
                    // GenerateThresholdsCommand. Each command is sent in the order shown.
                    byte[] btCommand11 = GenerateThresholdsCommand("11",170);
                    byte[] btCommand12 = GenerateThresholdsCommand("12",170);
                    Sendbt(ComName, btCommand11);
                    Sendbt(ComName, btCommand12);
                    break;
                case "2":
                    byte[] btCommand05 = GenerateThresholdsCommand("05",187); 
                    Sendbt(ComName, btCommand05);
                    break;
            }
            // The protocol index is saved even when no command was sent, so it is restored next
            // time by LoadBasicSettingParam.
            iniFile.SaveIniParam(eDataType.Int, 0,
                "ThresholdProtocol", "Type", cbbProtocolSelect.SelectedIndex);
        }

        private void cbbProtocolSelect_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 0 hides the query button and allows editing the stop threshold. Index 1 shows
            // the query button and locks the stop threshold. Other indices leave the controls as
            // they are.
            switch (cbbProtocolSelect.SelectedIndex)
            {
                case 0:
                    btnSearchThreshold.Visible=false;
                    label85.Enabled = true;
                    txtThresholdStop.Enabled=true;
                    break;
                case 1:
                    btnSearchThreshold.Visible = true;
                    label85.Enabled = false;
                    txtThresholdStop.Enabled = false;
                    break;
            }
        }

        /// <summary>
        /// 查询阈值参数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSearchThreshold_Click(object sender, EventArgs e)
        {
            if (cbbComName_Thres.SelectedItem == null)
            {
                MessageBox.Show("请先选择通道!", "Warning");
                return;
            }
            // The same name-based addressing as btnWriteThreshold_Click.
            string ComName = cbbComName_Thres.SelectedItem.ToString();
            string strQueryCommand = "5506FFFFbb";
            // The fixed hex text is converted to bytes by standard.StringToByte and sent as-is.
            // Any reply is handled outside this method.
            byte[] btQueryCommand = standard.StringToByte(strQueryCommand);
            Sendbt(ComName, btQueryCommand);
        }
        #endregion
    }
}
