/*
 * Tests the serial channels end to end. FormHarness builds the main form from INI text and Heads
 * opens devices on the listed COM numbers. Each test opens channels, writes or feeds frames, then
 * checks the status lights, log panes, log lines and the bytes each head received. After every
 * Heads.Send, Receive must run before decoded values are checked. Heads is created before the
 * harness and disposed after it, and the last test drives SerialPortObject directly without the
 * form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using NetCommunication.SerialPorts;
using NetIniFileOperation;
using Xunit;

namespace IntelligentSoftware.Tests
{
    /// <summary>
    /// The channels, with the serial device stand-in on COM31 (head 1) and COM32 (head 2). Mono on
    /// Linux never raises DataReceived, so after a head writes a frame the test calls the port
    /// object's own handler, as Windows would.
    /// </summary>
    public class SerialTests
    {
        /// <summary>Head 6 is enabled on COM33, which has no device.</summary>
        static readonly string Heads1_2_6 = ProgramTests.TwoHeads.Replace("2=True\n", "2=True\n6=True\n") + "[Cutter6ComComm]\nName=5\nNum=2\n";

        /// <summary>
        /// Runs the port object's DataReceive by name, with the port itself as sender and null
        /// event data.
        /// </summary>
        static void Receive(SerialPortObject port) =>
            FormHarness.Invoke(port, "DataReceive", port, null);

        /// <summary>
        /// Log panes are numbered from 1. Heads 1 and 2 write to pane 1, and head 6's failure
        /// appears in pane 2.
        /// </summary>
        static string Log(FormHarness h, int pane) => h.Get<RichTextBox>("rtxtLog" + pane).Text;

        [Fact]
        public void OpenAllAndCloseAll_SwitchTheEnabledChannelsAndLogThem()
        {
            // Head 6 is enabled but COM33 has no device. Opening all succeeds for heads 1 and 2,
            // logs exception text for head 6, and never mentions head 3, which is not enabled.
            using (var heads = new Heads(31, 32))
            using (var h = new FormHarness(Heads1_2_6))
            {
                h.Handle("tsMenuItemOpenAllChannels_Click");
                Assert.Equal(Color.Green, h.Get<TextBox>("txtStatusCutter1").BackColor);
                Assert.Equal(Color.Green, h.Get<TextBox>("txtStatusCutter2").BackColor);
                Assert.Contains("Equipment2打开成功!", Log(h, 1));
                Assert.Contains("Equipment6打开失败!原因:Exception:", Log(h, 2));
                Assert.DoesNotContain("Equipment3", Log(h, 1));
                // Opening sets bRefreshing, and head 1's success line also reaches the log file
                // lines.
                Assert.True(h.Params.bRefreshing);
                Assert.Contains(FormHarness.LogLines, l => l.EndsWith("Equipment1打开成功!"));

                // Shows head 2's warning first, so the test can check that closing all channels
                // hides it.
                h.Call("SetSpecificExLabel", 1, true);
                h.Handle("tsMenuItemCloseAllChannels_Click");
                Assert.Equal(Color.Red, h.Get<TextBox>("txtStatusCutter1").BackColor);
                Assert.Equal(Color.Red, h.Get<TextBox>("txtStatusCutter2").BackColor);
                Assert.False(h.Get<Label>("lbException2").Visible);
                Assert.Contains("Equipment1关闭成功!", Log(h, 1));
                Assert.False(h.Params.bRefreshing);

                // Reopens the channels so that closing the window must close the ports itself. The
                // no-data thread must then end within 3 seconds.
                h.Handle("tsMenuItemOpenAllChannels_Click");
                var noDataThread = h.Get<System.Threading.Thread>("tdLabelThread");
                h.Form.Close();
                Assert.False(h.Params.serialPortObjects[0].IsOpen());
                Assert.True(noDataThread.Join(3000));
            }
        }

        [Fact]
        public void SelectedChannel_OpensAndClosesOnlyWhenItMay()
        {
            using (var heads = new Heads(31, 32))
            using (var h = new FormHarness(Heads1_2_6))
            {
                ToolStripComboBox channel = h.Get<ToolStripComboBox>("tsCbbSelectedChannel");
                TextBox light = h.Get<TextBox>("txtStatusCutter1");
                // With no channel chosen, both menu items warn.
                Assert.Equal("Warning", FormHarness.MessageBoxCaption(() => h.Handle("tsMenuItemOpenSelectedChannel_Click")));
                Assert.Equal("Warning", FormHarness.MessageBoxCaption(() => h.Handle("tsMenuItemCloseSelectedChannel_Click")));

                channel.SelectedIndex = 0;
                h.Handle("tsMenuItemOpenSelectedChannel_Click");
                Assert.Equal(Color.Green, light.BackColor);
                // Opening a channel that is already open is refused with an already-open log line,
                // and the channel stays open.
                h.Handle("tsMenuItemOpenSelectedChannel_Click");
                Assert.Contains("Equipment1打开失败!原因:通讯已打开!", Log(h, 1));
                h.Handle("tsMenuItemCloseSelectedChannel_Click");
                Assert.Equal(Color.Red, light.BackColor);
                h.Handle("tsMenuItemOpenSelectedChannel_Click");
                Assert.Equal(Color.Green, light.BackColor);
                Assert.True(h.Params.serialPortObjects[0].IsOpen());

                // Index 2 is a channel that is not enabled, so opening it only logs a not-enabled
                // line.
                channel.SelectedIndex = 2;
                h.Handle("tsMenuItemOpenSelectedChannel_Click");
                Assert.Contains("打开失败!原因:通讯未启用!", Log(h, 1));
                channel.SelectedIndex = 0;
                // Closes head 1 so its port is released before Heads is disposed.
                h.Handle("tsMenuItemCloseSelectedChannel_Click");
            }
        }

        [Fact]
        public void WriteThresholds_SendsTheProtocolsFramesToTheChosenChannel()
        {
            // Builds eight slots for channel 0 with Stop 60+i and Warning 50+i, except that slot 0
            // has Warning 2 and slot 3 has Warning 1. For example, slot 5 is Stop 65 and Warning
            // 55.
            string thresholds = "[0_PreSetThreshold]\n" + string.Concat(Enumerable.Range(0, 8).Select(i =>
                string.Format("{0}_Stop={1}\n{0}_Warning={2}\n", i, 60 + i, i == 0 ? 2 : i == 3 ? 1 : 50 + i)));
            using (var heads = new Heads(31, 32))
            using (var h = new FormHarness(ProgramTests.TwoHeads + thresholds))
            {
                ComboBox channel = h.Get<ComboBox>("cbbComName_Thres"), protocol = h.Get<ComboBox>("cbbProtocolSelect");
                // Opens head 1 directly on its port object, so the write reaches COM31 without the
                // menu.
                h.Params.serialPortObjects[0].Open();
                protocol.SelectedIndex = -1;
                // With no protocol chosen, and again once a channel is set, the write warns and
                // sends nothing.
                Assert.Equal("Warning", FormHarness.MessageBoxCaption(() => h.Handle("btnWriteThreshold_Click")));
                channel.SelectedIndex = 0;
                Assert.Equal("Warning", FormHarness.MessageBoxCaption(() => h.Handle("btnWriteThreshold_Click")));

                protocol.SelectedIndex = 0;
                h.Handle("btnWriteThreshold_Click");
                // The received hex for protocol 0 is compared in full, so any change in byte order
                // or content fails the test.
                Assert.True(FormHarness.WaitFor(() => heads.Received(31) == "55 11 3C 02 3D 33 3E 34 3F 01 40 36 C4 B9 AA 55 12 41 37 42 38 43 00 00 00 AA 8F AA"));

                protocol.SelectedIndex = 1;
                h.Handle("btnWriteThreshold_Click");
                // Waits for the closing BB so the whole write has arrived before the tail is
                // compared. The chosen protocol index is then checked as ThresholdProtocol Type.
                Assert.True(FormHarness.WaitFor(() => heads.Received(31).EndsWith("BB")));
                Assert.EndsWith("AA 55 05 76 64 3B 32 6C 09 BB", heads.Received(31));
                Assert.Equal(1, new IniFileOperation(Application.StartupPath, "CommunicationParameter.ini")
                    .LoadIniParam(eDataType.Int, 0, "ThresholdProtocol", "Type", 0));

                channel.SelectedIndex = 1;
                h.Handle("btnWriteThreshold_Click");
                // Head 2's port is not open, so the write only logs a not-open line.
                Assert.Contains("Equipment2通讯未打开,发送数据失败!", Log(h, 1));
                h.Params.serialPortObjects[0].Close();
            }
        }

        [Fact]
        public void QueryThresholds_SendsTheQueryFrame()
        {
            using (var heads = new Heads(31, 32))
            using (var h = new FormHarness(ProgramTests.TwoHeads))
            {
                // Only head 2 is opened and selected. The query reaches COM32, and head 1's device
                // receives nothing.
                h.Params.serialPortObjects[1].Open();
                h.Get<ComboBox>("cbbComName_Thres").SelectedIndex = 1;
                h.Handle("btnSearchThreshold_Click");
                Assert.True(FormHarness.WaitFor(() => heads.Received(32) == "55 06 FF FF BB"));
                Assert.Equal("", heads.Received(31));
                h.Params.serialPortObjects[1].Close();
            }
        }

        [Fact]
        public void Readings_FromAHeadAreShownWithTwoDecimalsAndLogged()
        {
            using (var heads = new Heads(31, 32))
            using (var h = new FormHarness(ProgramTests.TwoHeads + "[LogSetting]\nSaveHexValue=True\nSveTestData=True\n"))
            {
                h.Handle("tsMenuItemOpenAllChannels_Click");
                // Sends an 01 frame and an 02 frame together. Labels show two decimals, such as
                // 12.34 and 45.00, and head 2 stays at 0.00.
                heads.Send(31, "55 01 04 D2 00 64 27 0F 00 01 10 00 AA 55 02 01 F4 09 C4 2D 00 00 00 00 00 AA");
                Receive(h.Params.serialPortObjects[0]);
                Label upProtect = h.Get<Label>("lbUpProtectMirror1"), temperature = h.Get<Label>("lbRisingTemperature1");
                Assert.True(FormHarness.WaitFor(() => upProtect.Text == "12.34" && temperature.Text == "45.00"));
                Assert.Equal("1.00", h.Get<Label>("lbUpCollimationMirror1").Text);
                Assert.Equal("5.00", h.Get<Label>("lbPassGas1").Text);
                Assert.Equal("0.00", h.Get<Label>("lbUpProtectMirror2").Text);

                // Log lines pad the integer part to two digits, as in 05.00 and 00.01, unlike the
                // labels. The raw line ends with a space after AA.
                Assert.True(FormHarness.WaitFor(() => FormHarness.LogLines.Any(l => l.Contains("窜气:05.00;切割气:25.00;攀升温度:45"))));
                Assert.Contains(FormHarness.LogLines, l => l.EndsWith("Equipment1:55 01 04 D2 00 64 27 0F 00 01 10 00 AA 55 02 01 F4 09 C4 2D 00 00 00 00 00 AA "));
                Assert.Contains(FormHarness.LogLines, l => l.EndsWith("上保护镜:12.34;上准直镜:01.00;聚焦镜:99.99;下保护镜:00.01;下准直镜:40.96"));
            }
        }

        [Fact]
        public void NoDataWarning_ShowsAfterTenQuietSecondsAndDataHidesIt()
        {
            using (var heads = new Heads(31, 32))
            using (var h = new FormHarness(ProgramTests.TwoHeads))
            {
                h.Handle("tsMenuItemOpenAllChannels_Click");
                Label warning = h.Get<Label>("lbException1");
                // With no data sent, the warning must stay hidden for the first 8 s and appear
                // within the next 5 s, which brackets the ten-second limit.
                Assert.False(FormHarness.WaitFor(() => warning.Visible, 8000));
                Assert.True(FormHarness.WaitFor(() => warning.Visible, 5000));

                heads.Send(31, "55 01 04 D2 00 00 00 00 00 00 00 00 AA");
                // A single frame delivered through Receive hides the warning again.
                Receive(h.Params.serialPortObjects[0]);
                Assert.True(FormHarness.WaitFor(() => !warning.Visible));
            }
        }

        [Fact]
        public void SerialPortObject_OpensSendsReceivesAndCloses()
        {
            var status = new List<string>();
            var bytes = new List<byte[]>();
            string text = null;
            // Status callbacks record the name, the change and StatusIndex. Each receive reaches
            // both decode events: the raw bytes and a string decoded with Encoding.Default.
            var param = new stSerialPortParam
            {
                ComName = "Head", ComNum = "COM35", BaudRate = 9600, DataBits = 8, StopBits = eStopBits.One, Parity = eParity.None,
                StatusIndex = 7,
                StatusEvent = (name, change, index) => status.Add(name + "," + change + "," + index),
                DecodeRecvByteEvent = (name, recv) => bytes.Add(recv),
                DecodeRecvStrEvent = (name, recv) => text = recv,
            };
            using (var heads = new Heads(35))
            {
                var port = new SerialPortObject(param, 10);
                Assert.Equal("Successful", port.Open());
                // Opening a port that is already open returns Fail, and Close behaves the same
                // way.
                Assert.Equal("Fail", port.Open());
                // Reflection reaches the inner SerialPort and its data_received key to confirm
                // that Open attached a DataReceived handler. Those are the runtime's non-public
                // members.
                var serialPort = (SerialPort)typeof(SerialPortObject).GetField("serialPort", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(port);
                object key = typeof(SerialPort).GetField("data_received", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(serialPort);
                var events = (EventHandlerList)typeof(Component).GetProperty("Events", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(serialPort);
                Assert.NotNull(events[key]);

                Assert.Equal("Successful", port.Send("Hi"));
                // Send with a count writes only that many bytes, so the device receives 48 69 from
                // "Hi", then 55 06 without FF.
                Assert.Equal("Successful", port.Send(new byte[] { 0x55, 0x06, 0xFF }, 2));
                Assert.True(FormHarness.WaitFor(() => heads.Received(35) == "48 69 55 06"));

                heads.Send(35, "55 01 AA");
                Receive(port);
                Assert.Equal(new byte[] { 0x55, 0x01, 0xAA }, bytes.Single());
                Assert.Equal(Encoding.Default.GetString(bytes.Single()), text);
                Assert.Equal("", port.OutputException());

                Assert.Equal("Successful", port.Close());
                Assert.Equal("Fail", port.Close());
                Assert.Equal("NotOpen", port.Send("Hi"));
                // The status list holds exactly one Opened and one Closed, so the refused second
                // Open and Close raised no status.
                Assert.Equal(new[] { "Head,Opened,7", "Head,Closed,7" }, status);
            }
            // COM36 has no device and the stop bits are set to None, so Open returns text starting
            // with Exception: and raises an Exception status.
            param.ComNum = "COM36";
            param.StopBits = eStopBits.None;
            var missing = new SerialPortObject(param);
            Assert.StartsWith("Exception:", missing.Open());
            Assert.Equal("Head,Exception,7", status.Last());
        }
    }
}
