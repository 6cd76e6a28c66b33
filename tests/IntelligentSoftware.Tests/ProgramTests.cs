/*
 * Drives the program's main window through FormHarness and checks the licence gate, each settings
 * page, the readings display and the no-data warning. Most tests build the form from INI text such
 * as TwoHeads, set named controls or run named handlers, then read the stored values back through
 * Saved. Where a setting only takes effect at the next start, the test calls Restart and checks
 * both the file and the rebuilt form. The Start test is the exception: it runs the real entry
 * point on its own thread and closes the window from a timer.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using NetIniFileOperation;
using NetStandardOperation;
using Xunit;

namespace IntelligentSoftware.Tests
{
    /// <summary>The program's jobs, through its own MainForm behind the licence gate.</summary>
    public class ProgramTests
    {
        /// <summary>Heads 1 and 2 enabled on COM31 and COM32, names Equipment1..Equipment10.</summary>
        public const string TwoHeads = "[CuttersEnabled]\n1=True\n2=True\n[ComNumRange]\nStart=31\nEnd=50\n" +
            "[ComNameRange]\nStart=1\nEnd=10\n[Cutter1ComComm]\nName=0\nNum=0\n[Cutter2ComComm]\nName=1\nNum=1\n";

        /// <summary>
        /// Reads the INI file that the Set handlers write to. Tests can then check what a handler
        /// actually stored, not only what the controls show.
        /// </summary>
        static readonly IniFileOperation Saved = new IniFileOperation(Application.StartupPath, "CommunicationParameter.ini");

        /// <summary>
        /// The boxed result goes to Assert.Equal as an object, so the expected literal must have
        /// the same type as the loaded value. For example, 24 must be an int and true must be a
        /// bool, or the comparison fails.
        /// </summary>
        static object Load(eDataType type, string section, string key) => Saved.LoadIniParam(type, 0, section, key, "");

        [Fact]
        public void Start_OpensTheMainWindowTitledWithTheSoftwareNameAndLicenceTag()
        {
            // Writes an INI that holds only the software name, so the title has one known source.
            // The finally block deletes it so the file does not leak into other tests.
            File.WriteAllText(FormHarness.IniPath, "[BasicSetting]\nSoftwareName=切割头监控\n");
            string title = null;
            // Main runs a message loop that returns only when its window closes. It therefore runs
            // on its own thread while the test waits on Join.
            var thread = new Thread(() =>
            {
                // A WinForms timer ticks inside the message loop of the thread that starts it,
                // which here is Main's loop. It polls every 200 ms until a visible MainForm
                // exists.
                var timer = new System.Windows.Forms.Timer { Interval = 200 };
                timer.Tick += (s, e) =>
                {
                    Form main = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f is MainForm && f.Visible);
                    if (main == null)
                        return;
                    // The timer stops before anything else, so a later tick cannot touch a closing
                    // form. Closing the main window ends Main's loop and lets the thread finish.
                    timer.Stop();
                    title = main.Text;
                    main.Close();
                };
                timer.Start();
                // Program is looked up by its full name in the assembly that holds MainForm, and
                // Main is run through the harness.
                FormHarness.Invoke(typeof(MainForm).Assembly.GetType("IntelligentSoftware.Program"), "Main");
            });
            try
            {
                thread.Start();
                // The 30-second limit means a window that never appears fails the test instead of
                // hanging it.
                Assert.True(thread.Join(30000));
                // The expected title is the configured name followed by the tag shown while the
                // machine is not activated.
                Assert.Equal("切割头监控[未激活]", title);
            }
            finally
            {
                File.Delete(FormHarness.IniPath);
                // Removes any log folder the run created, so other tests start without it.
                if (Directory.Exists(FormHarness.LogFolder))
                    Directory.Delete(FormHarness.LogFolder, true);
            }
        }

        [Fact]
        public void LicenceGate_RefusesAMissingOrWrongSerial()
        {
            using (var h = new FormHarness(TwoHeads))
            {
                // With no activation entry, the form shows the not-activated tag and disables the
                // tabs and the top menu. Only the Activate button stays usable.
                Assert.EndsWith("[未激活]", h.Form.Text);
                Assert.False(h.Get<TabControl>("TC_MainControl").Enabled);
                Assert.False(h.Get<MenuStrip>("menuStripTop").Enabled);
                Button activate = h.Get<Button>("btnActivate");
                Assert.True(activate.Visible && activate.Enabled);

                var activation = new IniFileOperation("C:\\Windows\\CutterDetect", "System32.ini");
                try
                {
                    // Stores a serial that cannot match this machine, then restarts so the gate
                    // checks it again. The title then ends with the wrong-serial tag and the tabs
                    // stay disabled.
                    activation.SaveIniParam(eDataType.NoneType, 0, "1111", "11", "0000-NOT-THIS-MACHINE");
                    h.Restart();
                    Assert.EndsWith("[序列号错误]", h.Form.Text);
                    Assert.False(h.Get<TabControl>("TC_MainControl").Enabled);
                }
                finally
                {
                    Directory.Delete("C:", true);
                }
            }
        }

        [Fact]
        public void AboutDialog_ShowsThisMachinesSerial()
        {
            var standard = new StandardOperation();
            // The expected serial is the PC serial followed directly by the CPU serial, with no
            // separator. The Activate button and the About menu item must both show it.
            string serial = standard.GetPcSerialNumber() + standard.GetCpuSerialNum();
            using (var h = new FormHarness(TwoHeads))
            {
                foreach (string handler in new[] { "btnActivate_Click", "tsMenuItemAboutSoftware_Click" })
                {
                    // Each handler must open an About dialog. CloseDialog returns that dialog, so
                    // its txtSerial box can still be read.
                    Form about = FormHarness.CloseDialog(() => h.Handle(handler));
                    Assert.IsType<About>(about);
                    Assert.Equal(serial, about.Controls["txtSerial"].Text);
                }
            }
        }

        [Fact]
        public void MemoryReadout_ShowsMegabytesInAColour()
        {
            using (var h = new FormHarness(TwoHeads))
            {
                // One tick refreshes the memory item. Any of the three colours is accepted because
                // the reading depends on the process's real memory use.
                h.Handle("timer1_Tick");
                ToolStripMenuItem item = h.Get<ToolStripMenuItem>("tsMenuItemMemoryUsage");
                Assert.Matches("^内存占用:[0-9]+Mb$", item.Text);
                Assert.Contains(item.BackColor, new[] { Color.LawnGreen, Color.Yellow, Color.Red });
            }
        }

        [Fact]
        public void BasicSettings_AreSavedAndUsedAtTheNextStart()
        {
            using (var h = new FormHarness(TwoHeads))
            {
                h.Get<TextBox>("txtSoftwareName").Text = "监控软件";
                h.Get<TextBox>("txtEquipmentName").Text = "Head";
                // The PROMPT caption confirms the save message box. The software name is checked
                // through the title after Restart, not through the file.
                Assert.Equal("PROMPT", FormHarness.MessageBoxCaption(() => h.Handle("btnSetBasicSetting_Click")));
                Assert.Equal("Head", Load(eDataType.String, "BasicSetting", "EquipmentName"));

                h.Restart();
                Assert.Equal("监控软件[未激活]", h.Form.Text);
                // The group box shows the equipment name, a space and the head number. The channel
                // combo joins them without a space, so item 1 reads Head2.
                Assert.Equal("Head 1", h.Get<GroupBox>("GB_Cutter1").Text);
                Assert.Equal("Head2", h.Get<ComboBox>("cbbComName").Items[1]);
            }
        }

        [Fact]
        public void PortRange_TakesASpanOfTwentyOnly()
        {
            using (var h = new FormHarness(TwoHeads))
            {
                TextBox start = h.Get<TextBox>("txtComNumStart"), end = h.Get<TextBox>("txtComNumEnd");
                ComboBox ports = h.Get<ComboBox>("cbbComNum");
                // 5 to 24 spans exactly twenty ports, COM5 to COM24. The range is accepted without
                // a message box, and End is saved as 24.
                start.Text = "5";
                end.Text = "24";
                Assert.Null(FormHarness.MessageBoxCaption(() => h.Handle("btnRefreshComNum_Click")));
                Assert.Equal(Enumerable.Range(5, 20).Select(n => "COM" + n), ports.Items.Cast<string>());
                Assert.Equal(24, Load(eDataType.Int, "ComNumRange", "End"));

                // 5 to 23 spans only nineteen ports, so the range is refused with a Warning box.
                end.Text = "23";
                Assert.Equal("Warning", FormHarness.MessageBoxCaption(() => h.Handle("btnRefreshComNum_Click")));
                // A blank end is accepted without a box. The list still ends at COM24 and the
                // saved End stays 24.
                end.Text = "";
                Assert.Null(FormHarness.MessageBoxCaption(() => h.Handle("btnRefreshComNum_Click")));
                Assert.Equal("COM24", ports.Items[19]);
                Assert.Equal(24, Load(eDataType.Int, "ComNumRange", "End"));
            }
        }

        [Fact]
        public void NameRange_TakesASpanOfTenAndRenamesTheHeads()
        {
            using (var h = new FormHarness(TwoHeads))
            {
                TextBox start = h.Get<TextBox>("txtComNameStart"), end = h.Get<TextBox>("txtComNameEnd");
                // 3 to 12 spans ten names. Head 1 becomes Equipment 3 and the tenth enable box
                // becomes Equipment 12, so every name shifts by start minus one.
                start.Text = "3";
                end.Text = "12";
                Assert.Null(FormHarness.MessageBoxCaption(() => h.Handle("btnRefreshComName_Click")));
                Assert.Equal("Equipment 3", h.Get<GroupBox>("GB_Cutter1").Text);
                Assert.Equal("Equipment 12", h.Get<CheckBox>("ckbEnableCutter10").Text);
                Assert.Equal("Equipment12", h.Get<ComboBox>("cbbComName_Thres").Items[9]);
                Assert.Equal(3, Load(eDataType.Int, "ComNameRange", "Start"));

                // 3 to 13 spans eleven names, so it is refused and the saved End stays 12.
                end.Text = "13";
                Assert.Equal("Warning", FormHarness.MessageBoxCaption(() => h.Handle("btnRefreshComName_Click")));
                Assert.Equal(12, Load(eDataType.Int, "ComNameRange", "End"));
            }
        }

        [Fact]
        public void ChannelPortSettings_LoadForTheChosenChannelAndSave()
        {
            using (var h = new FormHarness(TwoHeads))
            {
                // Opens the second tab, then picks channel index 1, which is head 2. Its stored
                // port index 1 maps to COM32 in the list that starts at 31.
                h.Get<TabControl>("TC_MainControl").SelectedIndex = 1;
                ComboBox channel = h.Get<ComboBox>("cbbComName"), baud = h.Get<ComboBox>("cbbBaudRate");
                channel.SelectedIndex = 1;
                Assert.Equal("COM32", h.Get<ComboBox>("cbbComNum").SelectedItem);
                baud.SelectedIndex = 4;
                h.Handle("brnSetCommParam_Click");
                Assert.True(h.Get<Label>("lbSettingPrompt").Visible);
                // The baud choice is stored as its list index, 4, not as a rate.
                Assert.Equal(4, Load(eDataType.Int, "Cutter2ComComm", "BaudRate"));

                channel.SelectedIndex = 0;
                // Head 1 has no stored baud, so it shows index 0. Choosing head 2 again reloads
                // index 4, which the list shows as 115200.
                Assert.Equal(0, baud.SelectedIndex);
                channel.SelectedIndex = 1;
                Assert.Equal("115200", baud.SelectedItem);

                channel.SelectedIndex = -1;
                // With no channel selected, saving is refused with a Warning.
                Assert.Equal("Warning", FormHarness.MessageBoxCaption(() => h.Handle("brnSetCommParam_Click")));
            }
        }

        [Fact]
        public void ChannelEnable_IsSavedAndShowsOnlyEnabledHeadsAtTheNextStart()
        {
            using (var h = new FormHarness(TwoHeads))
            {
                // Head 2 stays enabled from TwoHeads. After Restart only groups 2 and 7 show, and
                // 1 and 8 stay hidden.
                h.Get<CheckBox>("ckbEnableCutter1").Checked = false;
                h.Get<CheckBox>("ckbEnableCutter7").Checked = true;
                Assert.Equal("PROMPT", FormHarness.MessageBoxCaption(() => h.Handle("btnSetCommEnable_Click")));
                Assert.Equal(true, Load(eDataType.Bool, "CuttersEnabled", "7"));

                h.Restart();
                Assert.False(h.Get<GroupBox>("GB_Cutter1").Visible);
                Assert.True(h.Get<GroupBox>("GB_Cutter2").Visible);
                Assert.True(h.Get<GroupBox>("GB_Cutter7").Visible);
                Assert.False(h.Get<GroupBox>("GB_Cutter8").Visible);
            }
        }

        [Fact]
        public void ShownReadings_AreSavedAndHiddenOnEveryHeadAtTheNextStart()
        {
            using (var h = new FormHarness(TwoHeads))
            {
                h.Get<CheckBox>("ckbShowDownCollimationMirror").Checked = false;
                Assert.Equal("PROMPT", FormHarness.MessageBoxCaption(() => h.Handle("btnSetShowedParam_Click")));
                // Key 5 of ShownParameter controls the down collimation mirror row. After Restart
                // that row's labels and checkbox are hidden on both heads, while the other rows
                // stay visible.
                Assert.Equal(false, Load(eDataType.Bool, "ShowedParameter", "5"));

                h.Restart();
                foreach (string hidden in new[] { "label11", "label38", "lbDownCollimationMirror1", "ckbDownCollimationMirror1", "label45", "label8", "lbDownCollimationMirror2" })
                    Assert.False(h.Get<Control>(hidden).Visible, hidden);
                foreach (string shown in new[] { "label3", "lbDownProtectMirror1", "label4", "lbRisingTemperature2" })
                    Assert.True(h.Get<Control>(shown).Visible, shown);
            }
        }

        [Fact]
        public void LogSettings_TakeEffectAtOnceAndAreSaved()
        {
            using (var h = new FormHarness(TwoHeads))
            {
                h.Get<CheckBox>("ckbSaveTestValue").Checked = true;
                // Checking the box sets the form's flag at once, before any Set click, and leaves
                // the hex-log flag off. The saved value is read from key SveTestData, the key the
                // handler writes.
                Assert.True(h.Get<bool>("bIsSavingTestData"));
                Assert.False(h.Get<bool>("bIsSaveHexValue"));
                h.Handle("btnSetLogSetting_Click");
                Assert.Equal(true, Load(eDataType.Bool, "LogSetting", "SveTestData"));

                h.Restart();
                Assert.True(h.Get<CheckBox>("ckbSaveTestValue").Checked);
            }
        }

        [Fact]
        public void Thresholds_LoadForTheChosenChannelAndSaveTheChosenSlot()
        {
            // Adds preset slot 2 for channel 0, with Stop 70 and Warning 65.5.
            using (var h = new FormHarness(TwoHeads + "[0_PreSetThreshold]\n2_Stop=70\n2_Warning=65.5\n"))
            {
                TextBox stop = h.Get<TextBox>("txtThresholdStop"), warning = h.Get<TextBox>("txtThresholdWarning");
                // Choosing the channel and then the slot loads that slot's two values into the
                // boxes.
                h.Get<ComboBox>("cbbComName_Thres").SelectedIndex = 0;
                h.Get<ComboBox>("cbbThresholdSelect").SelectedIndex = 2;
                Assert.Equal(70.0, double.Parse(stop.Text));
                Assert.Equal(65.5, double.Parse(warning.Text));

                stop.Text = "80";
                // Only Stop changes to 80. Warning is written back with its current value, 65.5.
                h.Handle("btnSetThresholdSetting_Click");
                Assert.Equal(80.0, Load(eDataType.Double, "0_PreSetThreshold", "2_Stop"));
                Assert.Equal(65.5, Load(eDataType.Double, "0_PreSetThreshold", "2_Warning"));
                stop.Text = "";
                // An empty Stop box is refused, and the file keeps 80.
                Assert.Equal("Warning", FormHarness.MessageBoxCaption(() => h.Handle("btnSetThresholdSetting_Click")));
                Assert.Equal(80.0, Load(eDataType.Double, "0_PreSetThreshold", "2_Stop"));

                h.Get<ComboBox>("cbbComName_Thres").SelectedIndex = 1;
                // Channel 1 has no stored thresholds, so its Stop box shows 0.
                Assert.Equal(0.0, double.Parse(stop.Text));
            }
        }

        [Fact]
        public void Readings_DecodeLightValuesOfType04AndDropShortAndType03Frames()
        {
            using (var h = new FormHarness(TwoHeads))
            {
                Parameters p = h.Params;
                // One string carries three frames for head 2 (index 1): a full 04 frame, an 01
                // frame two bytes short, and an 03 frame. The expected readings are up 2.00 and
                // down 1.00, with focus and pass gas left at 0.
                h.Call("AnalyzeData", "55 04 76 64 3B 32 00 00 00 00 00 00 AA 55 01 04 D2 00 00 00 00 00 00 AA " +
                    "55 03 04 D2 00 00 00 00 00 00 00 00 AA ", 1, "Equipment2");
                Assert.Equal(2.00, p.dUpProtectMirror[1]);
                Assert.Equal(1.00, p.dDownProtectMirror[1]);
                Assert.Equal(0.0, p.dFocusMirror[1]);
                Assert.Equal(0.0, p.dPassGas[1]);
            }
        }

        [Fact]
        public void NoDataWarning_CountsTenChecksAfterTheLastData()
        {
            using (var h = new FormHarness(TwoHeads))
            {
                Label warning = h.Get<Label>("lbException1");
                // Shows head 1's warning first, so the test can see the frame's data hide it. The
                // test also checks that the data sets the up-protect reading to 12.34.
                h.Call("SetSpecificExLabel", 0, true);
                h.Call("DecRecvbtEvent", "Equipment1", new byte[] { 0x55, 0x01, 0x04, 0xD2, 0, 0, 0, 0, 0, 0, 0, 0, 0xAA });
                Assert.True(FormHarness.WaitFor(() => !warning.Visible && h.Params.dUpProtectMirror[0] == 12.34));
                for (int check = 0; check < 10; check++)
                    h.Call("RefreshExLabel", 0);
                Assert.False(warning.Visible);
                h.Call("RefreshExLabel", 0);
                Assert.True(warning.Visible);
            }
        }

        [Fact]
        public void Window_ShowsTheEnabledHeadsAndScalesThemWithItsSize()
        {
            using (var h = new FormHarness(TwoHeads))
            {
                GroupBox head1 = h.Get<GroupBox>("GB_Cutter1"), head2 = h.Get<GroupBox>("GB_Cutter2");
                Assert.True(head1.Visible && head2.Visible);
                Assert.False(h.Get<GroupBox>("GB_Cutter3").Visible);
                Assert.True(h.Get<Label>("lbRisingTemperature2").Visible);
                // An enabled head that has had no data shows its readings as 0.00.
                Assert.Equal("0.00", h.Get<Label>("lbRisingTemperature2").Text);

                Panel background = h.Get<Panel>("panelBG");
                int width = head1.Width, panelWidth = background.Width;
                // Widens the window by half. Each head group must grow in the same ratio as the
                // background panel. For example, 200 × 900 ÷ 600 gives 300, and ±2 pixels allows
                // for rounding.
                h.Form.Size = new Size(h.Form.Width * 3 / 2, h.Form.Height);
                Assert.True(FormHarness.WaitFor(() => head1.Width > width));
                int expected = width * background.Width / panelWidth;
                Assert.InRange(head1.Width, expected - 2, expected + 2);
                // After scaling, the heads stay side by side without overlapping.
                Assert.True(head2.Left >= head1.Right);
            }
        }
    }
}
