/*
 * Drives up to ten cutter serial links from the main form. It opens and closes them, sends
 * commands, decodes received frames into the per-cutter arrays in allParams, and paints those
 * values onto the form. Each cutter is an index 0–9 that selects its enable flag, port object,
 * port parameters, decoded values and its row of controls, and DicEquipIndex maps a link name back
 * to that index. Received bytes arrive in DecRecvbtEvent, which hands them to AnalyzeData on pool
 * tasks, while a display thread loops over the same arrays as long as allParams.bRefreshing is
 * true. InitializeAll runs the loading steps and must load the enable flags before
 * InitializeMainFormUI reads them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using NetIniFileOperation;
using NetLogOperation;
using NetStandardOperation;
using NetThreadCallControlsFunction;
using NetFormAutoSizeOperation;
using NetCommunication.SerialPorts;

namespace IntelligentSoftware
{
    public partial class MainForm : Form
    {
        #region 使能后UI

        /// <summary>
        /// Shows group box N only when bCuttersEnabled[N-1] is true. Hiding a box does not clear
        /// its labels, so a cutter that is enabled again shows its old text until the display loop
        /// rewrites it. The flag array must hold at least ten entries or the indexing throws.
        /// </summary>
        private void SetGroupBoxVisible()
        {
            GB_Cutter1.Visible = allParams.bCuttersEnabled[0];
            GB_Cutter2.Visible = allParams.bCuttersEnabled[1];
            GB_Cutter3.Visible = allParams.bCuttersEnabled[2];
            GB_Cutter4.Visible = allParams.bCuttersEnabled[3];
            GB_Cutter5.Visible = allParams.bCuttersEnabled[4];

            GB_Cutter6.Visible = allParams.bCuttersEnabled[5];
            GB_Cutter7.Visible = allParams.bCuttersEnabled[6];
            GB_Cutter8.Visible = allParams.bCuttersEnabled[7];
            GB_Cutter9.Visible = allParams.bCuttersEnabled[8];
            GB_Cutter10.Visible = allParams.bCuttersEnabled[9];
        }

        /// <summary>
        /// Titles the ten group boxes with the equipment name followed by consecutive numbers that
        /// start at the value in txtComNameStart. For example, a start of 3 gives titles ending "
        /// 3" through " 12". int.Parse throws FormatException on empty or non-numeric text, and
        /// nothing here catches it.
        /// </summary>
        private void SetGroupBoxName()
        {
            int intComName = int.Parse(txtComNameStart.Text);

            // The format string supplies the single space between the name and the number.
            GB_Cutter1.Text = allParams.strEquipmentName + string.Format(" {0}", intComName);
            intComName++;
            GB_Cutter2.Text = allParams.strEquipmentName + string.Format(" {0}", intComName);
            intComName++;
            GB_Cutter3.Text = allParams.strEquipmentName + string.Format(" {0}", intComName);
            intComName++;
            GB_Cutter4.Text = allParams.strEquipmentName + string.Format(" {0}", intComName);
            intComName++;
            GB_Cutter5.Text = allParams.strEquipmentName + string.Format(" {0}", intComName);
            intComName++;

            GB_Cutter6.Text = allParams.strEquipmentName + string.Format(" {0}", intComName);
            intComName++;
            GB_Cutter7.Text = allParams.strEquipmentName + string.Format(" {0}", intComName);
            intComName++;
            GB_Cutter8.Text = allParams.strEquipmentName + string.Format(" {0}", intComName);
            intComName++;
            GB_Cutter9.Text = allParams.strEquipmentName + string.Format(" {0}", intComName);
            intComName++;
            GB_Cutter10.Text = allParams.strEquipmentName + string.Format(" {0}", intComName);
            intComName++;
        }

        /// <summary>
        /// Uses the same numbering as SetGroupBoxName, so check box N and group box N carry the
        /// same title as long as txtComNameStart is unchanged between the two calls.
        /// </summary>
        private void SetCheckBoxName()
        {
            int intComName = int.Parse(txtComNameStart.Text);

            ckbEnableCutter1.Text = allParams.strEquipmentName + string.Format(" {0}", intComName);
            intComName++;
            ckbEnableCutter2.Text = allParams.strEquipmentName + string.Format(" {0}", intComName);
            intComName++;
            ckbEnableCutter3.Text = allParams.strEquipmentName + string.Format(" {0}", intComName);
            intComName++;
            ckbEnableCutter4.Text = allParams.strEquipmentName + string.Format(" {0}", intComName);
            intComName++;
            ckbEnableCutter5.Text = allParams.strEquipmentName + string.Format(" {0}", intComName);
            intComName++;

            ckbEnableCutter6.Text = allParams.strEquipmentName + string.Format(" {0}", intComName);
            intComName++;
            ckbEnableCutter7.Text = allParams.strEquipmentName + string.Format(" {0}", intComName);
            intComName++;
            ckbEnableCutter8.Text = allParams.strEquipmentName + string.Format(" {0}", intComName);
            intComName++;
            ckbEnableCutter9.Text = allParams.strEquipmentName + string.Format(" {0}", intComName);
            intComName++;
            ckbEnableCutter10.Text = allParams.strEquipmentName + string.Format(" {0}", intComName);
            intComName++;
        }

        #endregion

        #region 通讯相关

        /// <summary>
        /// Tries every enabled link in index order. A failed link is logged and skipped, so the
        /// remaining links are still attempted. bCutterOpened is not checked first, unlike in
        /// OpenOneComm, and it is set only for links that end up open.
        /// </summary>
        private void OpenAllEnabledComms()
        {
            bool bIsAnySerialPortOpen = false;
            for (int i = 0; i < 10; i++)
            {
                if (allParams.bCuttersEnabled[i])
                {
                    // Open returns a text that is used only as the failure reason. Success is
                    // judged by the IsOpen() check that follows.
                    string strOpen = allParams.serialPortObjects[i].Open();
                    if (allParams.serialPortObjects[i].IsOpen() == true)
                    {
                        // The last argument selects log target 0 for indexes 0–4 and log target 1
                        // for indexes 5–9. The index-based log calls in this file all use this
                        // split.
                        LogOperation.WriteAllLog(allParams.serialPortParams[i].ComName + "打开成功!",
                            Color.Green, true, true, i <= 4 ? 0 : 1);
                        allParams.bCutterOpened[i] = true;

                        // A single successful link is enough for the refresh threads to start
                        // below.
                        bIsAnySerialPortOpen = true;
                    }
                    else
                    {
                        LogOperation.WriteAllLog(allParams.serialPortParams[i].ComName + "打开失败!原因:" + strOpen,
                            Color.Red, true, true, i <= 4 ? 0 : 1);
                    }
                }
            }


            // The display thread and the exception refresh thread start only if at least one link
            // opened. If every link is disabled or fails, neither thread starts.
            if (bIsAnySerialPortOpen)
            {
                StartShowDataThread();
                StartRefreshExThread();
            }
        }

        /// <summary>
        /// Closes each link that reports itself open, whatever its enable flag, then stops both
        /// refresh threads and calls HideAllExceptionlabel.
        /// </summary>
        private void CloseAllComms()
        {
            for (int i = 0; i < 10; i++)
            {
                // Only links that report themselves open are closed, and a failed close is logged
                // with its reason. The threads are stopped even if no link was open.
                if (allParams.serialPortObjects[i].IsOpen()) 
                {
                    string strClose = allParams.serialPortObjects[i].Close();
                    // bCutterOpened is cleared even when Close reports a failure. This lets a
                    // later OpenOneComm call pass its already-open check and try again.
                    allParams.bCutterOpened[i] = false;
                    // Only the exact text "Successful" counts as success, which is logged light
                    // green. Any other text is appended after the reason prefix and logged red.
                    LogOperation.WriteAllLog(allParams.serialPortParams[i].ComName + (strClose == "Successful" ? "关闭成功!" : "关闭失败!原因:" + strClose),
                        strClose == "Successful" ? Color.LawnGreen : Color.Red, true, true, i <= 4 ? 0 : 1);
                }
                else
                {
                    continue;
                }
            }
            // StopShowDataThread only clears the shared flag, so the display loop may finish one
            // more pass after the links are already closed.
            StopShowDataThread();
            CloseRefreshExThread();

            HideAllExceptionlabel();
        }

        /// <summary>
        /// Opens a single link by index, with three outcomes: already open according to
        /// bCutterOpened, not enabled, or an Open attempt judged by IsOpen(). Unlike
        /// OpenAllEnabledComms, it starts no refresh thread.
        /// </summary>
        private void OpenOneComm(int CommIndex)
        {
            // The guard uses the stored flag, not IsOpen(). A link that CloseOneComm or
            // CloseAllComms left flagged closed can therefore be retried here.
            if (!allParams.bCutterOpened[CommIndex])
            {
                if (allParams.bCuttersEnabled[CommIndex])
                {


                    // As in OpenAllEnabledComms, the returned text serves only as the failure
                    // reason.
                    string strOpen = allParams.serialPortObjects[CommIndex].Open();

                    if (allParams.serialPortObjects[CommIndex].IsOpen() == true)
                    {
                        LogOperation.WriteAllLog(allParams.serialPortParams[CommIndex].ComName + "打开成功!",
                            Color.Green, true, true, CommIndex <= 4 ? 0 : 1);
                        allParams.bCutterOpened[CommIndex] = true;
                    }
                    else
                    {
                        LogOperation.WriteAllLog(allParams.serialPortParams[CommIndex].ComName + "打开失败!原因:" + strOpen,
                            Color.Red, true, true, CommIndex <= 4 ? 0 : 1);
                    }

                    
                }
                else
                {
                    // A disabled cutter is refused even if its port object exists and could open.
                    LogOperation.WriteAllLog(allParams.serialPortParams[CommIndex].ComName + "打开失败!原因:通讯未启用!",
                        Color.Red, true, true, CommIndex <= 4 ? 0 : 1);
                }

            }
            else
            {
                LogOperation.WriteAllLog(allParams.serialPortParams[CommIndex].ComName + "打开失败!原因:通讯已打开!",
                    Color.Red, true, true, CommIndex <= 4 ? 0 : 1);
            }
        }

        /// <summary>
        /// Closes a single link. Unlike OpenOneComm, it tests IsOpen() rather than bCutterOpened,
        /// and it leaves the refresh threads running.
        /// </summary>
        private void CloseOneComm(int CommIndex)
        {
            if (allParams.serialPortObjects[CommIndex].IsOpen()) 
            {
                string strClose = allParams.serialPortObjects[CommIndex].Close();
                // Cleared whatever Close returns, for the same reason as in CloseAllComms.
                allParams.bCutterOpened[CommIndex] = false;
                LogOperation.WriteAllLog(allParams.serialPortParams[CommIndex].ComName + (strClose == "Successful" ? "关闭成功!" : "关闭失败!原因:" + strClose),
                    strClose == "Successful" ? Color.LawnGreen : Color.Red, true, true, CommIndex <= 4 ? 0 : 1);
            }
            else
            {
                LogOperation.WriteAllLog(allParams.serialPortParams[CommIndex].ComName + "关闭失败!原因:串口未打开!",
                    Color.Red, true, true, CommIndex <= 4 ? 0 : 1);
            }
        }

        /// <summary>
        /// Sends a prepared command to the link named EquipName. The name must be a key of
        /// DicEquipIndex, otherwise the lookup throws KeyNotFoundException before anything is
        /// logged. A null port object and a closed port are each logged and end the call. A
        /// successful send logs nothing.
        /// </summary>
        private void Sendbt(string EquipName, byte[] btCommand)
        {
            int index = DicEquipIndex[EquipName];

            if (allParams.serialPortObjects[index] == null)
            {
                // This branch always logs to target 0, whatever the cutter's index.
                LogOperation.WriteAllLog(EquipName + "未初始化,发送数据失败!", Color.Red, true, true, 0);
                return;
            }
            else
            {

                // A closed port is refused here, so Send is only reached for a link that reports
                // itself open.
                if (!allParams.serialPortObjects[index].IsOpen())
                {
                    LogOperation.WriteAllLog(EquipName + "通讯未打开,发送数据失败!", Color.Red, true, true, index <= 4 ? 0 : 1);
                    return;
                }

                // Send returns "Successful" or a reason text, and only the reason is logged.
                string strSend = allParams.serialPortObjects[index].Send(btCommand);
                if (strSend != "Successful")
                    LogOperation.WriteAllLog(EquipName + "发送数据失败!原因:" + strSend, Color.Red, true, true, index <= 4 ? 0 : 1);

            }
        }

        /// <summary>
        /// Receive handler. It converts the bytes to hex text on the calling thread, then returns
        /// at once while two pool tasks run. The tasks are not ordered with respect to each other
        /// or to tasks from earlier buffers, so two buffers from one cutter can be decoded in
        /// either order.
        /// </summary>
        void DecRecvbtEvent(string RecvName, byte[] btRecv)
        {
            // The dictionary is keyed by the full received name.
            int index = DicEquipIndex[RecvName];

            // Converting here means the tasks capture only the string, not btRecv.
            string strHexString = standard.ByteToHexString(btRecv);

            // Decoding and hiding the no-data label run as independent tasks. bIsReceived is
            // cleared only by RefreshExLabel, which counts it once.
            Task.Run(() =>
            {
                // The flag is raised before decoding, so it records that bytes arrived even if
                // AnalyzeData then fails to parse them.
                allParams.bIsReceived[index] = true;
                AnalyzeData(strHexString, index, RecvName);
            });

            Task.Run(() =>
            {
                SetSpecificExLabel(index, false);
            });
        }

        /// <summary>
        /// 状态事件处理函数
        /// </summary>
        /// <param name="RecvName"></param>
        /// <param name="strStatus"></param>
        /// <param name="nIndex"></param>
        void StatusEvent(string RecvName, string strStatus, int nIndex)
        {
            // Only the exact text "Opened" lights green. Any other status, including null, lights
            // red.
            bool status;
            if (strStatus == "Opened")
                status = true;
            else
                status = false;

            // The light is chosen by nIndex alone; RecvName plays no part.
            SetStatusLight(nIndex, status);
        }

        /// <summary>
        /// Maps index 0–9 to status boxes 1–10. Any other index matches no case and changes
        /// nothing.
        /// </summary>
        private void SetStatusLight(int index, bool status)
        {
            switch (index)
            {
                case 0:
                    txtStatusCutter1.BackColor = status ? Color.Green : Color.Red;
                    break;
                case 1:
                    txtStatusCutter2.BackColor = status ? Color.Green : Color.Red;
                    break;
                case 2:
                    txtStatusCutter3.BackColor = status ? Color.Green : Color.Red;
                    break;
                case 3:
                    txtStatusCutter4.BackColor = status ? Color.Green : Color.Red;
                    break;
                case 4:
                    txtStatusCutter5.BackColor = status ? Color.Green : Color.Red;
                    break;
                case 5:
                    txtStatusCutter6.BackColor = status ? Color.Green : Color.Red;
                    break;
                case 6:
                    txtStatusCutter7.BackColor = status ? Color.Green : Color.Red;
                    break;
                case 7:
                    txtStatusCutter8.BackColor = status ? Color.Green : Color.Red;
                    break;
                case 8:
                    txtStatusCutter9.BackColor = status ? Color.Green : Color.Red;
                    break;
                case 9:
                    txtStatusCutter10.BackColor = status ? Color.Green : Color.Red;
                    break;
            }

        }
        #endregion

        #region 数据展示、解码相关

        /// <summary>
        /// Decodes one hex text buffer into the per-cutter values of allParams and gathers optional
        /// log writes. The text is split on " AA " into frames, and each frame is split on single
        /// spaces. A frame needs at least 12 tokens; token 1 selects the type and token 0 is not
        /// read. Short frames and type 03 frames are skipped, and other unknown types fall through
        /// with no effect.
        /// </summary>
        private void AnalyzeData(string strReceived, int Index, string RecvName)
        {
            try
            {
                // Collects the log tasks for this whole buffer so they can be handed over together
                // at the end.
                List<Task> tasks = new List<Task>();

                // RemoveEmptyEntries drops empty pieces; the empty-line check in the loop below
                // guards the same case again.
                string[] arrString = strReceived.Split(new string[] { " AA " }, StringSplitOptions.RemoveEmptyEntries);


                // When bIsSaveHexValue is set, the raw buffer is logged once, before any frame is
                // decoded.
                if (bIsSaveHexValue)
                    tasks.Add(CreateLogSavingTask(strReceived, Index, RecvName));

                for (int i = 0; i < arrString.Count(); i++)
                {
                    string strLine = arrString[i];

                    if (strLine == "")
                        continue;

                    string[] strLineArray = strLine.Split(new char[] { ' ' });

                    // Frames with fewer than 12 tokens are skipped silently. Types 02 and 04 read
                    // fewer tokens but share this same minimum.
                    if (strLineArray.Count() < 12)
                        continue;

                    if (strLineArray[1] == "01")
                    {
                        // Each value is two bytes, high byte first, read as hex and written with
                        // at least four digits. The decimal point is then inserted after the first
                        // two digits. For example, "04" "D2" gives 0x04D2 = 1234, then "1234",
                        // then "12.34", stored as 12.34; a raw value of 5 gives "0005", then
                        // "00.05", stored as 0.05.
                        string strUpProtectMirror_2B = Convert.ToInt32(strLineArray[2] + strLineArray[3], 16).ToString("0000");
                        string strUpCollimationMirror_2B = Convert.ToInt32(strLineArray[4] + strLineArray[5], 16).ToString("0000");
                        string strFocusMirror_2B = Convert.ToInt32(strLineArray[6] + strLineArray[7], 16).ToString("0000");
                        string strDownProtectMirror_2B = Convert.ToInt32(strLineArray[8] + strLineArray[9], 16).ToString("0000");
                        string strDownCollimationMirror_2B = Convert.ToInt32(strLineArray[10] + strLineArray[11], 16).ToString("0000");

                        string strUpProtectMirror = strUpProtectMirror_2B.Substring(0, 2) + "." +
                            strUpProtectMirror_2B.Substring(2, 2);
                        string strUpCollimationMirror = strUpCollimationMirror_2B.Substring(0, 2) + "." +
                            strUpCollimationMirror_2B.Substring(2, 2);
                        string strFocusMirror = strFocusMirror_2B.Substring(0, 2) + "." +
                            strFocusMirror_2B.Substring(2, 2);
                        string strDownProtectMirror = strDownProtectMirror_2B.Substring(0, 2) + "." +
                            strDownProtectMirror_2B.Substring(2, 2);
                        string strDownCollimationMirror = strDownCollimationMirror_2B.Substring(0, 2) + "." +
                            strDownCollimationMirror_2B.Substring(2, 2);

                        // The slots are written one after another without a lock. The display
                        // thread can therefore show some values from this frame alongside others
                        // from an earlier one.
                        allParams.dUpProtectMirror[Index] = double.Parse(strUpProtectMirror);
                        allParams.dUpCollimationMirror[Index] = double.Parse(strUpCollimationMirror);
                        allParams.dFocusMirror[Index] = double.Parse(strFocusMirror);
                        allParams.dDownProtectMirror[Index] = double.Parse(strDownProtectMirror);
                        allParams.dDownCollimationMirror[Index] = double.Parse(strDownCollimationMirror);

                        // With bIsSavingTestData set, the decoded text, not the raw bytes, is
                        // queued for logging.
                        if (bIsSavingTestData)
                            tasks.Add(CreateLogSavingTask(
                                string.Format("上保护镜:{0};上准直镜:{1};聚焦镜:{2};下保护镜:{3};下准直镜:{4}", 
                                strUpProtectMirror, strUpCollimationMirror, strFocusMirror, strDownProtectMirror,
                                strDownCollimationMirror), Index, RecvName));


                    }
                    else if (strLineArray[1] == "02")
                    {
                        // Both gas values are decoded as two bytes with two implied decimals, the
                        // same way as in type 01.
                        string strPassGas_2B = Convert.ToInt32(strLineArray[2] + strLineArray[3], 16).ToString("0000");
                        string strCuttingGas_2B = Convert.ToInt32(strLineArray[4] + strLineArray[5], 16).ToString("0000");
                        // Temperature is a single byte written with at least two digits and no
                        // decimal point. For example, "1E" gives 30, stored as 30.0.
                        string strRisingTemperature = Convert.ToInt32(strLineArray[6], 16).ToString("00");

                        string strPassGas = strPassGas_2B.Substring(0, 2) + "." +
                            strPassGas_2B.Substring(2, 2);
                        string strCuttingGas = strCuttingGas_2B.Substring(0, 2) + "." +
                            strCuttingGas_2B.Substring(2, 2);

                        allParams.dPassGas[Index] = double.Parse(strPassGas);
                        allParams.dCuttingGas[Index] = double.Parse(strCuttingGas);
                        allParams.dRisingTemperature[Index] = double.Parse(strRisingTemperature);

                        if (bIsSavingTestData)
                            tasks.Add(CreateLogSavingTask(
                                string.Format("窜气:{0};切割气:{1};攀升温度:{2}", 
                                strPassGas, strCuttingGas, strRisingTemperature), Index, RecvName));

                    }
                    else if (strLineArray[1] == "03")
                    {
                        // Type 03 frames pass the length check but are ignored.
                        continue;

                    }
                    else if (strLineArray[1] == "04")
                    {

                        // Raw two-byte light values. For example, "76" "64" gives 30308.
                        string strUpProtectMirrorLightValue = Convert.ToInt32(strLineArray[2] + strLineArray[3], 16).ToString("0000");

                        string strDownProtectMirrorLightValue = Convert.ToInt32(strLineArray[4] + strLineArray[5], 16).ToString("0000");

                        double dblUpProtectMirrorLightValue = double.Parse(strUpProtectMirrorLightValue);
                        double dblDownProtectMirrorLightValue = double.Parse(strDownProtectMirrorLightValue);

                        // Dividing by 15154 and rounding to two places converts raw light into the
                        // same fields that type 01 fills; for example, 30308 / 15154 gives "2.00".
                        // Only the up and down protect mirror values are overwritten, and the
                        // other three keep their last type 01 values.
                        string strUpProtectMirror = (dblUpProtectMirrorLightValue / 15154).ToString("F2");
                        string strDownProtectMirror = (dblDownProtectMirrorLightValue / 15154).ToString("F2");

                        allParams.dUpProtectMirror[Index] = double.Parse(strUpProtectMirror);
                        allParams.dDownProtectMirror[Index] = double.Parse(strDownProtectMirror);

                        if (bIsSavingTestData)
                            tasks.Add(CreateLogSavingTask(
                                string.Format("上保护镜:{0};下保护镜:{1}", 
                                strUpProtectMirror, strDownProtectMirror), Index, RecvName));
                    }

                }

                // The gathered tasks go to RunLogSavingTask on a separate pool task, so this
                // method returns without waiting for them. An exception in the loop skips this
                // step, so log tasks already built for the buffer are not passed on.
                Task.Run(() =>
                {
                    RunLogSavingTask(tasks);
                });

            }
            catch (Exception ex)
            {
                // Any parse failure, such as a token that is not hex, ends up here. Values already
                // stored from earlier frames of the same buffer stay in place. No target index is
                // passed, unlike the other log calls.
                LogOperation.WriteAllLog($"Analyze Data Ex(index={Index}):{ex.Message}\n{ex.ToString()}", Color.Red);
            }


        }

        /// <summary>
        /// Builds a command as hex text: "55", the register code, then a register-specific payload.
        /// The text is then converted to bytes, passed to standard.AddCrcCheck, and given to
        /// AddByteEnd with btEnd. An unrecognised register code produces just "55" and the code
        /// with no payload.
        /// </summary>
        private byte[] GenerateThresholdsCommand(string strReg, byte btEnd)
        {
            string strCommand = "55" + strReg;

            switch (strReg)
            {
                case "11":
                    // Register 11 carries stop/warning pairs for thresholds 0–4, one byte each,
                    // which makes 10 payload bytes. Math.Round uses banker's rounding by default:
                    // 25.5 becomes 26 and 24.5 becomes 24. For example, a stop of 30.4 with a
                    // warning of 25.5 adds "1E1A".
                    for (int i = 0; i < 5; i++)
                    {
                        int intStopValue = (int)Math.Round(allParams.dPreSetThres_Stop[i]);   //让float型数据四舍五入
                        // Each rounded value must lie in 0–255 to stay at two hex digits and keep
                        // the text aligned to whole bytes.
                        string strStopValueConvert = intStopValue.ToString("X2");

                        int intWarningValue = (int)Math.Round(allParams.dPreSetThres_Warning[i]);   //让float型数据四舍五入
                        string strWarningValueConvert = intWarningValue.ToString("X2");

                        strCommand += strStopValueConvert + strWarningValueConvert;
                    }
                    break;
                case "12":
                    // Register 12 carries thresholds 5–7 in the same way.
                    for (int i = 5; i < 8; i++)
                    {
                        int intStopValue = (int)Math.Round(allParams.dPreSetThres_Stop[i]);   //让float型数据四舍五入
                        string strStopValueConvert = intStopValue.ToString("X2");

                        int intWarningValue = (int)Math.Round(allParams.dPreSetThres_Warning[i]);   //让float型数据四舍五入
                        string strWarningValueConvert = intWarningValue.ToString("X2");
                        // The warning byte of threshold 7 is always sent as zero, whatever is
                        // configured.
                        if (i == 7)
                            strWarningValueConvert = "00";

                        strCommand += strStopValueConvert + strWarningValueConvert;
                    }
                    // Two zero bytes follow the three pairs, giving 8 payload bytes.
                    strCommand += "0000";
                    break;
                case "05":
                    double dblProtectWarning = allParams.dPreSetThres_Warning[0];
                    // The warning threshold is scaled back into raw light units with the same
                    // 15154 factor used to decode type 04 frames. For example, 2.00 × 15154 =
                    // 30308, which is 0x7664. "X4" keeps each value at two bytes, so a small
                    // threshold is padded with zeros rather than leaving an odd digit count.
                    int intProtectWarningConvert = (int)Math.Round(dblProtectWarning * 15154);
                    string strProtectWarningConvert = intProtectWarningConvert.ToString("X4");

                    // The second value comes from warning threshold 3, scaled the same way.
                    double dblReflectedWarning = allParams.dPreSetThres_Warning[3];
                    int intReflectedWarningConvert = (int)Math.Round(dblReflectedWarning * 15154);
                    string strReflectedWarningConvert = intReflectedWarningConvert.ToString("X4");

                    strCommand += strProtectWarningConvert + strReflectedWarningConvert;
                    break;
                default:

                    break;

            }

            // The byte conversion needs an even number of hex digits. The fixed widths above keep
            // the count even as long as each value fits its width.
            byte[] btCommand = standard.StringToByte(strCommand);
            byte[] btCommandWithCrc = standard.AddCrcCheck(btCommand);
            byte[] btFinalCommand = AddByteEnd(btCommandWithCrc, btEnd);

            return btFinalCommand;
        }

        /// <summary>
        /// Display loop run on tdDataRefresh. While bRefreshing stays true, it rewrites the eight
        /// labels of each enabled cutter from the allParams arrays, formatted with two decimals; a
        /// temperature of 30 shows as "30.00". Disabled cutters are skipped, so their labels keep
        /// their old text.
        /// </summary>
        private void RefreshData()
        {
            while (allParams.bRefreshing)
            {
                if (allParams.bCuttersEnabled[0])
                {
                    // Text and colour are set together through callControls, and the colour is
                    // always black here.
                    callControls.SetLabelTextCol(lbUpProtectMirror1, allParams.dUpProtectMirror[0].ToString("F2"), Color.Black);
                    callControls.SetLabelTextCol(lbUpCollimationMirror1, allParams.dUpCollimationMirror[0].ToString("F2"), Color.Black);
                    callControls.SetLabelTextCol(lbFocusMirror1, allParams.dFocusMirror[0].ToString("F2"), Color.Black);
                    callControls.SetLabelTextCol(lbDownProtectMirror1, allParams.dDownProtectMirror[0].ToString("F2"), Color.Black);
                    callControls.SetLabelTextCol(lbDownCollimationMirror1, allParams.dDownCollimationMirror[0].ToString("F2"), Color.Black);
                    callControls.SetLabelTextCol(lbPassGas1, allParams.dPassGas[0].ToString("F2"), Color.Black);
                    callControls.SetLabelTextCol(lbCuttingGas1, allParams.dCuttingGas[0].ToString("F2"), Color.Black);
                    callControls.SetLabelTextCol(lbRisingTemperature1, allParams.dRisingTemperature[0].ToString("F2"), Color.Black);
                }
                if (allParams.bCuttersEnabled[1])
                {
                    callControls.SetLabelTextCol(lbUpProtectMirror2, allParams.dUpProtectMirror[1].ToString("F2"), Color.Black);
                    callControls.SetLabelTextCol(lbUpCollimationMirror2, allParams.dUpCollimationMirror[1].ToString("F2"), Color.Black);
                    callControls.SetLabelTextCol(lbFocusMirror2, allParams.dFocusMirror[1].ToString("F2"), Color.Black);
                    callControls.SetLabelTextCol(lbDownProtectMirror2, allParams.dDownProtectMirror[1].ToString("F2"), Color.Black);
                    callControls.SetLabelTextCol(lbDownCollimationMirror2, allParams.dDownCollimationMirror[1].ToString("F2"), Color.Black);
                    callControls.SetLabelTextCol(lbPassGas2, allParams.dPassGas[1].ToString("F2"), Color.Black);
                    callControls.SetLabelTextCol(lbCuttingGas2, allParams.dCuttingGas[1].ToString("F2"), Color.Black);
                    callControls.SetLabelTextCol(lbRisingTemperature2, allParams.dRisingTemperature[1].ToString("F2"), Color.Black);
                }
                if (allParams.bCuttersEnabled[2])
                {
                    callControls.SetLabelTextCol(lbUpProtectMirror3, allParams.dUpProtectMirror[2].ToString("F2"), Color.Black);
                    callControls.SetLabelTextCol(lbUpCollimationMirror3, allParams.dUpCollimationMirror[2].ToString("F2"), Color.Black);
                    callControls.SetLabelTextCol(lbFocusMirror3, allParams.dFocusMirror[2].ToString("F2"), Color.Black);
                    callControls.SetLabelTextCol(lbDownProtectMirror3, allParams.dDownProtectMirror[2].ToString("F2"), Color.Black);
                    callControls.SetLabelTextCol(lbDownCollimationMirror3, allParams.dDownCollimationMirror[2].ToString("F2"), Color.Black);
                    callControls.SetLabelTextCol(lbPassGas3, allParams.dPassGas[2].ToString("F2"), Color.Black);
                    callControls.SetLabelTextCol(lbCuttingGas3, allParams.dCuttingGas[2].ToString("F2"), Color.Black);
                    callControls.SetLabelTextCol(lbRisingTemperature3, allParams.dRisingTemperature[2].ToString("F2"), Color.Black);
                }
                if (allParams.bCuttersEnabled[3])
                {
                    callControls.SetLabelTextCol(lbUpProtectMirror4, allParams.dUpProtectMirror[3].ToString("F2"), Color.Black);
                    callControls.SetLabelTextCol(lbUpCollimationMirror4, allParams.dUpCollimationMirror[3].ToString("F2"), Color.Black);
                    callControls.SetLabelTextCol(lbFocusMirror4, allParams.dFocusMirror[3].ToString("F2"), Color.Black);
                    callControls.SetLabelTextCol(lbDownProtectMirror4, allParams.dDownProtectMirror[3].ToString("F2"), Color.Black);
                    callControls.SetLabelTextCol(lbDownCollimationMirror4, allParams.dDownCollimationMirror[3].ToString("F2"), Color.Black);
                    callControls.SetLabelTextCol(lbPassGas4, allParams.dPassGas[3].ToString("F2"), Color.Black);
                    callControls.SetLabelTextCol(lbCuttingGas4, allParams.dCuttingGas[3].ToString("F2"), Color.Black);
                    callControls.SetLabelTextCol(lbRisingTemperature4, allParams.dRisingTemperature[3].ToString("F2"), Color.Black);
                }
                if (allParams.bCuttersEnabled[4])
                {
                    callControls.SetLabelTextCol(lbUpProtectMirror5, allParams.dUpProtectMirror[4].ToString("F2"), Color.Black);
                    callControls.SetLabelTextCol(lbUpCollimationMirror5, allParams.dUpCollimationMirror[4].ToString("F2"), Color.Black);
                    callControls.SetLabelTextCol(lbFocusMirror5, allParams.dFocusMirror[4].ToString("F2"), Color.Black);
                    callControls.SetLabelTextCol(lbDownProtectMirror5, allParams.dDownProtectMirror[4].ToString("F2"), Color.Black);
                    callControls.SetLabelTextCol(lbDownCollimationMirror5, allParams.dDownCollimationMirror[4].ToString("F2"), Color.Black);
                    callControls.SetLabelTextCol(lbPassGas5, allParams.dPassGas[4].ToString("F2"), Color.Black);
                    callControls.SetLabelTextCol(lbCuttingGas5, allParams.dCuttingGas[4].ToString("F2"), Color.Black);
                    callControls.SetLabelTextCol(lbRisingTemperature5, allParams.dRisingTemperature[4].ToString("F2"), Color.Black);
                }
                if (allParams.bCuttersEnabled[5])
                {
                    callControls.SetLabelTextCol(lbUpProtectMirror6, allParams.dUpProtectMirror[5].ToString("F2"), Color.Black);
                    callControls.SetLabelTextCol(lbUpCollimationMirror6, allParams.dUpCollimationMirror[5].ToString("F2"), Color.Black);
                    callControls.SetLabelTextCol(lbFocusMirror6, allParams.dFocusMirror[5].ToString("F2"), Color.Black);
                    callControls.SetLabelTextCol(lbDownProtectMirror6, allParams.dDownProtectMirror[5].ToString("F2"), Color.Black);
                    callControls.SetLabelTextCol(lbDownCollimationMirror6, allParams.dDownCollimationMirror[5].ToString("F2"), Color.Black);
                    callControls.SetLabelTextCol(lbPassGas6, allParams.dPassGas[5].ToString("F2"), Color.Black);
                    callControls.SetLabelTextCol(lbCuttingGas6, allParams.dCuttingGas[5].ToString("F2"), Color.Black);
                    callControls.SetLabelTextCol(lbRisingTemperature6, allParams.dRisingTemperature[5].ToString("F2"), Color.Black);
                }
                if (allParams.bCuttersEnabled[6])
                {
                    callControls.SetLabelTextCol(lbUpProtectMirror7, allParams.dUpProtectMirror[6].ToString("F2"), Color.Black);
                    callControls.SetLabelTextCol(lbUpCollimationMirror7, allParams.dUpCollimationMirror[6].ToString("F2"), Color.Black);
                    callControls.SetLabelTextCol(lbFocusMirror7, allParams.dFocusMirror[6].ToString("F2"), Color.Black);
                    callControls.SetLabelTextCol(lbDownProtectMirror7, allParams.dDownProtectMirror[6].ToString("F2"), Color.Black);
                    callControls.SetLabelTextCol(lbDownCollimationMirror7, allParams.dDownCollimationMirror[6].ToString("F2"), Color.Black);
                    callControls.SetLabelTextCol(lbPassGas7, allParams.dPassGas[6].ToString("F2"), Color.Black);
                    callControls.SetLabelTextCol(lbCuttingGas7, allParams.dCuttingGas[6].ToString("F2"), Color.Black);
                    callControls.SetLabelTextCol(lbRisingTemperature7, allParams.dRisingTemperature[6].ToString("F2"), Color.Black);
                }
                if (allParams.bCuttersEnabled[7])
                {
                    callControls.SetLabelTextCol(lbUpProtectMirror8, allParams.dUpProtectMirror[7].ToString("F2"), Color.Black);
                    callControls.SetLabelTextCol(lbUpCollimationMirror8, allParams.dUpCollimationMirror[7].ToString("F2"), Color.Black);
                    callControls.SetLabelTextCol(lbFocusMirror8, allParams.dFocusMirror[7].ToString("F2"), Color.Black);
                    callControls.SetLabelTextCol(lbDownProtectMirror8, allParams.dDownProtectMirror[7].ToString("F2"), Color.Black);
                    callControls.SetLabelTextCol(lbDownCollimationMirror8, allParams.dDownCollimationMirror[7].ToString("F2"), Color.Black);
                    callControls.SetLabelTextCol(lbPassGas8, allParams.dPassGas[7].ToString("F2"), Color.Black);
                    callControls.SetLabelTextCol(lbCuttingGas8, allParams.dCuttingGas[7].ToString("F2"), Color.Black);
                    callControls.SetLabelTextCol(lbRisingTemperature8, allParams.dRisingTemperature[7].ToString("F2"), Color.Black);
                }
                if (allParams.bCuttersEnabled[8])
                {
                    callControls.SetLabelTextCol(lbUpProtectMirror9, allParams.dUpProtectMirror[8].ToString("F2"), Color.Black);
                    callControls.SetLabelTextCol(lbUpCollimationMirror9, allParams.dUpCollimationMirror[8].ToString("F2"), Color.Black);
                    callControls.SetLabelTextCol(lbFocusMirror9, allParams.dFocusMirror[8].ToString("F2"), Color.Black);
                    callControls.SetLabelTextCol(lbDownProtectMirror9, allParams.dDownProtectMirror[8].ToString("F2"), Color.Black);
                    callControls.SetLabelTextCol(lbDownCollimationMirror9, allParams.dDownCollimationMirror[8].ToString("F2"), Color.Black);
                    callControls.SetLabelTextCol(lbPassGas9, allParams.dPassGas[8].ToString("F2"), Color.Black);
                    callControls.SetLabelTextCol(lbCuttingGas9, allParams.dCuttingGas[8].ToString("F2"), Color.Black);
                    callControls.SetLabelTextCol(lbRisingTemperature9, allParams.dRisingTemperature[8].ToString("F2"), Color.Black);
                }
                if (allParams.bCuttersEnabled[9])
                {
                    callControls.SetLabelTextCol(lbUpProtectMirror10, allParams.dUpProtectMirror[9].ToString("F2"), Color.Black);
                    callControls.SetLabelTextCol(lbUpCollimationMirror10, allParams.dUpCollimationMirror[9].ToString("F2"), Color.Black);
                    callControls.SetLabelTextCol(lbFocusMirror10, allParams.dFocusMirror[9].ToString("F2"), Color.Black);
                    callControls.SetLabelTextCol(lbDownProtectMirror10, allParams.dDownProtectMirror[9].ToString("F2"), Color.Black);
                    callControls.SetLabelTextCol(lbDownCollimationMirror10, allParams.dDownCollimationMirror[9].ToString("F2"), Color.Black);
                    callControls.SetLabelTextCol(lbPassGas10, allParams.dPassGas[9].ToString("F2"), Color.Black);
                    callControls.SetLabelTextCol(lbCuttingGas10, allParams.dCuttingGas[9].ToString("F2"), Color.Black);
                    callControls.SetLabelTextCol(lbRisingTemperature10, allParams.dRisingTemperature[9].ToString("F2"), Color.Black);
                }

            }
        }

        /// <summary>
        /// Each call creates a new thread, so it must be paired with one StopShowDataThread;
        /// tdDataRefresh holds only the latest thread. bRefreshing is set before Start so that the
        /// loop's first check sees true rather than exiting at once.
        /// </summary>
        private void StartShowDataThread()
        {
            tdDataRefresh = new Thread(RefreshData);
            allParams.bRefreshing = true;
            tdDataRefresh.Start();
        }

        /// <summary>
        /// Stops the loop by clearing the shared flag. The thread is not joined, so it may finish
        /// its current pass after this returns. The same flag also ends the RefreshRecvStatus loop.
        /// </summary>
        private void StopShowDataThread()
        {
            allParams.bRefreshing = false;
            // Dropping the reference does not end the thread; only the cleared flag does.
            tdDataRefresh = null;
            GC.Collect();
        }

        private void RefreshRecvStatus()
        {
            while (allParams.bRefreshing)
            {
                if (allParams.bCuttersEnabled[0])
                {

                }
                if (allParams.bCuttersEnabled[1])
                {

                }
                if (allParams.bCuttersEnabled[2])
                {

                }
                if (allParams.bCuttersEnabled[3])
                {

                }
                if (allParams.bCuttersEnabled[4])
                {

                }
                if (allParams.bCuttersEnabled[5])
                {

                }
                if (allParams.bCuttersEnabled[6])
                {

                }
                if (allParams.bCuttersEnabled[7])
                {

                }
                if (allParams.bCuttersEnabled[8])
                {

                }
                if (allParams.bCuttersEnabled[9])
                {

                }
            }
        }


        #endregion

        #region 初始化及主UI相关

        /// <summary>
        /// Startup sequence: ini files and the About data first, then the settings loaders, the
        /// comm objects, the enable flags, the timer and finally the UI.
        /// LoadCuttersEnabledParameters must stay before InitializeMainFormUI, because the UI step
        /// reads bCuttersEnabled first.
        /// </summary>
        private void InitializeAll()
        {
            btnActivate.Visible = false;

            //==配置独立日志窗口==//
            LogOperation.GetRTextBox(rtxtLog1, rtxtLog2);

            //==初始化统一参数ini文件操作==//
            iniFile = new IniFileOperation(Application.StartupPath, "CommunicationParameter.ini");
            // A second ini file at a fixed path, kept separate from the communication ini that
            // sits beside the executable.
            iniFileSys = new IniFileOperation("C:\\Windows\\CutterDetect", "System32.ini");


            string strPCSerial = standard.GetPcSerialNumber();
            string strCPUSerial = standard.GetCpuSerialNum();
            // The two serial strings are joined with no separator and passed to About.
            string strAllSerial = strPCSerial + strCPUSerial;
            about = new About(strAllSerial);

            //==好多参数的初始化==//            
            LoadBasicSettingParam();
            LoadShowedParamParameters();
            LoadLogSettingParam();
            InitializeComNum();
            InitializeComName();
            LoadAllCutterCommParam();
            // Comm objects are built after the port parameters are loaded just above.
            InitializeCommObjects();

            LoadCuttersEnabledParameters();


            //==定时器执行间隔初始化==//       
            timer1.Interval = 1000;
            // Enabling the Windows Forms timer starts its one-second ticks.
            timer1.Enabled = true;

            //==主界面UI初始化==//           
            InitializeMainFormUI();

            
            // The title is set last, from strSoftwareName as loaded above.
            this.Text = allParams.strSoftwareName;
        }

        /// <summary>
        /// Applies the enable flags and titles, then records the layout of panelBG for resizing.
        /// GetAllInitInfo comes last, so it records the controls as the earlier steps left them.
        /// </summary>
        private void InitializeMainFormUI()
        {
            //==根据使能状态确定显示==//
            SetGroupBoxVisible();
            // This call and the next both parse txtComNameStart, which must hold a whole number by
            // this point.
            SetGroupBoxName();
            SetCheckBoxName();
            SetShowedParamControls();
            // The no-data labels start shown so that their windows are made on this thread, the
            // one that draws them; the refresh thread then marshals to it.
            HideAllExceptionlabel();

            //==窗体随着窗口大小的变化而进行缩放==//
            autoSize = new FormAutoSizeOperation(this);
            // The count returned by the resize helper is kept in ControlsInfoCount.
            ControlsInfoCount = autoSize.GetAllInitInfo(this.Controls["panelBG"]);
        }

        #endregion
    }
}
