/*
 * Exercises the library helpers directly, the way the program calls them, checking results against
 * real controls, files and this machine. xUnit creates a new instance for each fact, so each fact
 * gets its own temporary folder, and Dispose removes it if the fact created one. Facts whose calls
 * open a dialog use FormHarness.CloseDialog to close it while the call is still blocked. The
 * assembly-wide setting in FormHarness that turns off parallel runs matters here, because the log
 * fact changes static LogOperation settings and the ini fact changes the thread's culture.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using NetFormAutoSizeOperation;
using NetIniFileOperation;
using NetLogOperation;
using NetStandardOperation;
using NetThreadCallControlsFunction;
using Xunit;

namespace IntelligentSoftware.Tests
{
    /// <summary>The library parts, as their callers use them.</summary>
    public class LibraryTests : IDisposable
    {
        /// <summary>
        /// A GUID suffix keeps each instance's folder distinct. Only some facts create the folder,
        /// so it may not exist when the fact ends.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), "IntelligentSoftware.Tests." + Guid.NewGuid().ToString("N"));
        readonly StandardOperation standard = new StandardOperation();

        public void Dispose()
        {
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }

        [Fact]
        public void ThreadCallControls_ChangeControlsFromAWorkerThreadAsFromTheUiThread()
        {
            var calls = new ThreadCallControlsOperation();
            using (var form = new Form())
            {
                var strip = new StatusStrip();
                strip.Items.Add("ready");
                var log = new RichTextBox();
                var label = new Label();
                var check = new CheckBox();
                var panel = new Panel();
                var tree = new TreeView();
                tree.Nodes.Add("a");
                tree.Nodes.Add("b");
                form.Controls.AddRange(new Control[] { strip, log, label, check, panel, tree });
                // Showing the form creates the window handles. Without a handle InvokeRequired is
                // false even on another thread, and the worker's calls would take the direct
                // branches.
                form.Show();

                TreeNode[] nodes = null;
                // Task.Run puts these calls on a pool thread, so each helper takes its Invoke
                // branch. That branch posts the change to this thread and waits for it to run.
                Task worker = Task.Run(() =>
                {
                    calls.SetStatusLabelTextCol(strip, 0, "busy", Color.Yellow);
                    ThreadCallControlsOperation.SetRichTextBoxTextCol(log, "worker line", Color.Red);
                    calls.SetLabelTextCol(label, "12.34", Color.Blue);
                    calls.SetLabelVisible(label, false);
                    calls.SetCheckBox(check, true);
                    calls.SetPanelColor(panel, Color.Green);
                    calls.RefreshPanel(panel);
                    calls.UpdatePanel(panel);
                    // With two top-level nodes, -1 and 2 fall outside 0 to 1, so GetTreeNode
                    // returns null for them. Index 1 gives the second node.
                    nodes = new[] { calls.GetTreeNode(tree, -1), calls.GetTreeNode(tree, 1), calls.GetTreeNode(tree, 2) };
                });
                // Calling worker.Wait on its own would hang, because the worker's Invoke calls
                // need this thread to process messages. WaitFor does that with
                // Application.DoEvents.
                Assert.True(FormHarness.WaitFor(() => worker.IsCompleted));
                // Once the task has completed, Wait rethrows any exception from the worker,
                // including one passed back through Invoke.
                worker.Wait();

                Assert.Equal("busy", strip.Items[0].Text);
                Assert.Equal(Color.Yellow, strip.Items[0].BackColor);
                Assert.Contains("worker line", log.Text);
                Assert.Equal("12.34", label.Text);
                Assert.Equal(Color.Blue, label.ForeColor);
                Assert.False(label.Visible);
                Assert.True(check.Checked);
                Assert.Equal(Color.Green, panel.BackColor);
                Assert.Equal(new[] { null, tree.Nodes[1], null }, nodes);

                // On the UI thread the same helpers take their direct branches. Contains holds
                // whichever order a branch uses for the newline and the text.
                ThreadCallControlsOperation.SetRichTextBoxTextCol(log, "ui line", Color.Red);
                Assert.Contains("ui line", log.Text);
                Assert.Null(calls.GetTreeNode(tree, -1));
                Assert.Same(tree.Nodes[1], calls.GetTreeNode(tree, 1));
            }
        }

        [Fact]
        public void FormAutoSize_RescalesARecordedLayoutAndOneGroupBox()
        {
            using (var form = new Form { ClientSize = new Size(400, 300) })
            {
                var panel = new Panel { Name = "panelBG", Dock = DockStyle.Fill };
                var box = new GroupBox { Name = "box", Bounds = new Rectangle(100, 50, 200, 100) };
                var button = new Button { Name = "button", Bounds = new Rectangle(20, 30, 60, 20) };
                box.Controls.Add(button);
                panel.Controls.Add(box);
                form.Controls.Add(panel);
                float fontSize = button.Font.Size;
                var autoSize = new FormAutoSizeOperation(form);
                // The expected 2 counts the box and the button beneath panelBG.
                Assert.Equal(2, autoSize.GetAllInitInfo(panel));

                // Doubling both client dimensions gives a scale of 2 on each axis. The box at
                // (100,50,200,100) becomes (200,100,400,200), the button at (20,30,60,20) becomes
                // (40,60,120,40), and the font size doubles to within one decimal place.
                form.ClientSize = new Size(800, 600);
                autoSize.ControlsChangeInit(panel);
                autoSize.ControlsChange(panel);
                Assert.Equal(new Rectangle(200, 100, 400, 200), box.Bounds);
                Assert.Equal(new Rectangle(40, 60, 120, 40), button.Bounds);
                Assert.Equal(fontSize * 2, button.Font.Size, 1);

                // A zero client height scales heights to zero. The layout is then brought back to
                // 800x600 before the manual step.
                form.ClientSize = new Size(800, 0);
                autoSize.ControlsChangeInit(panel);
                autoSize.ControlsChange(panel);
                Assert.Equal(0, box.Height);
                form.ClientSize = new Size(800, 600);
                autoSize.ControlsChangeInit(panel);
                autoSize.ControlsChange(panel);

                // Both bounds are changed by hand first. ManualChangeControls(box) is expected to
                // put the button back at its scaled layout while the box keeps the bounds just
                // set.
                button.Bounds = new Rectangle(0, 0, 10, 10);
                box.Bounds = new Rectangle(0, 0, 10, 10);
                autoSize.ManualChangeControls(box);
                Assert.Equal(new Rectangle(40, 60, 120, 40), button.Bounds);
                Assert.Equal(new Rectangle(0, 0, 10, 10), box.Bounds);
            }
        }

        [Fact]
        public void Log_WritesToTheBoxOfItsModeAndADailyFilePerMode()
        {
            var boxes = new[] { new RichTextBox(), new RichTextBox(), new RichTextBox(), new RichTextBox() };
            // Four boxes are registered, and modes 0, 1, 3 and 4 are expected to land in boxes 0
            // to 3 in that order.
            LogOperation.GetRTextBox(boxes[0], boxes[1], boxes[2], boxes[3]);
            string day = DateTime.Now.ToString("yyyy-MM-dd");
            try
            {
                foreach (int mode in new[] { 0, 1, 3, 4 })
                    LogOperation.WriteAllLog("mode " + mode, Color.Black, true, true, mode);
                // Substring(24) skips the "yyyy-MM-dd HH:mm:ss.fff" timestamp (23 characters) and
                // its colon, as the pattern on the next line spells out.
                Assert.Equal(new[] { "mode 0", "mode 1", "mode 3", "mode 4" }, boxes.Select(b => b.Lines.Last().Substring(24)));
                // Each mode has a daily file named from the day and the mode number, and here it
                // holds exactly one line.
                Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{3}:mode 1$", File.ReadAllLines(Path.Combine(FormHarness.LogFolder, day + " Run Log1.log")).Single());

                // The two flags after the colour choose screen output and file output separately.
                // Each of these two calls checks that only one of them happens.
                LogOperation.WriteAllLog("file only", Color.Black, false, true, 2);
                LogOperation.WriteAllLog("screen only", Color.Black, true, false, 0);
                Assert.Equal("file only", File.ReadAllText(Path.Combine(FormHarness.LogFolder, day + " Run Log2.log")).Substring(24).Trim());
                Assert.DoesNotContain(FormHarness.LogLines, l => l.Contains("screen only"));
                Assert.DoesNotContain(boxes, b => b.Text.Contains("file only"));

                // These static switches shorten the on-screen stamp to the time alone, drop the
                // stamp from the file, and move the log root into the temporary folder. Because
                // they are static they would carry into later facts, so the finally block resets
                // them.
                LogOperation.bUIShowLessTime = true;
                LogOperation.bBGShowNoTime = true;
                LogOperation.strCustomRootPath = folder;
                LogOperation.WriteAllLog("short", Color.Red, true, true, 4);
                Assert.Matches(@"^\d\d:\d\d:\d\d\.\d{3}:short$", boxes[3].Lines.Last());
                Assert.Equal(new[] { "short" }, File.ReadAllLines(Path.Combine(folder, day + " Run Log4.log")));
            }
            finally
            {
                LogOperation.bUIShowLessTime = false;
                LogOperation.bBGShowNoTime = false;
                LogOperation.strCustomRootPath = "";
                if (Directory.Exists(FormHarness.LogFolder))
                    Directory.Delete(FormHarness.LogFolder, true);
            }
        }

        [Fact]
        public void Serials_AreThisMachinesBiosAndCpuIds()
        {
            // The expected values are read from /etc/machine-id and /proc/cpuinfo, the files the
            // System.Management classes in this program read.
            Assert.Equal(File.ReadAllText("/etc/machine-id").Trim(), standard.GetPcSerialNumber());
            string cpu = standard.GetCpuSerialNum();
            Assert.NotEqual("", cpu);
            // The CPU id must equal the value part of some "key: value" line.
            Assert.Contains(File.ReadAllLines("/proc/cpuinfo"), l => l.EndsWith(": " + cpu));
        }

        [Fact]
        public void EncryptedText_DecryptsToTheOriginal()
        {
            const string text = "切割头 No.3: 温度=45℃";
            string secret = standard.EncryptString(text);
            Assert.NotEqual(text, secret);
            Assert.Equal(text, standard.DecryptString(secret));
            // A second encryption of the same text gives a different result, yet every result
            // still decrypts to the original.
            Assert.NotEqual(secret, standard.EncryptString(text));
        }

        [Fact]
        public void HexText_BytesAndCrc_Convert()
        {
            byte[] frame = { 0x55, 0x05, 0x76, 0x64, 0x3B, 0x32 };
            // Each byte is written as two upper-case hex digits followed by a space, trailing
            // space included. The optional count limits output to the first bytes.
            Assert.Equal("55 05 76 64 3B 32 ", standard.ByteToHexString(frame));
            Assert.Equal("55 05 ", standard.ByteToHexString(frame, 2));
            Assert.Equal(frame, standard.HexStringToBytes("55 05 76 64 3B 32 "));
            Assert.Equal(frame, standard.StringToByte("550576643b32"));
            // An odd number of digits pads the last nibble with zero, so "ABC" reads as AB C0.
            Assert.Equal(new byte[] { 0xAB, 0xC0 }, standard.StringToByte("ABC"));
            // AddCrcCheck returns the frame followed by two check bytes, here 6C 09.
            Assert.Equal(frame.Concat(new byte[] { 0x6C, 0x09 }), standard.AddCrcCheck(frame));
        }

        [Fact]
        public void TimeHelpers_MeasureAndWait()
        {
            var start = new DateTime(2026, 1, 1, 8, 0, 0);
            // The difference is written with three decimals in the current culture plus "ms". The
            // next line shows that argument order does not change the sign.
            Assert.Equal(1500.ToString("F3") + "ms", standard.CalculateTimeMs(start.AddMilliseconds(1500), start));
            Assert.Equal(standard.CalculateTimeMs(start, start.AddMilliseconds(1500)), standard.CalculateTimeMs(start.AddMilliseconds(1500), start));
            var watch = Stopwatch.StartNew();
            standard.Delayms(100);
            // The lower bound of 95 leaves room for timer granularity.
            Assert.InRange(watch.ElapsedMilliseconds, 95, 2000);
        }

        [Fact]
        public void SoftwareValidity_RefusesAFutureStartAndAnExpiredPeriod()
        {
            DateTime start = DateTime.Now.AddDays(-10);
            // A start date in a future year is refused however long the period.
            Assert.False(standard.CheckSoftwareValidity(DateTime.Now.Year + 1, 1, 1, 1000, out string time, out int days));

            // Ten of the 400 days have passed, so 390 remain. That is more than a year, so the
            // text is shown in years.
            Assert.True(standard.CheckSoftwareValidity(start.Year, start.Month, start.Day, 400, out time, out days));
            Assert.Equal(390, days);
            Assert.Equal("1年(Y)", time);

            // Ten days into a 5-day period leaves -5 days, and the check fails.
            Assert.False(standard.CheckSoftwareValidity(start.Year, start.Month, start.Day, 5, out time, out days));
            Assert.Equal("-5天(D)", time);

            // A 13-day period leaves 3 days. The check still passes but shows a "Software
            // Validity" warning box, which CloseDialog closes.
            Form warning = FormHarness.CloseDialog(() =>
                Assert.True(standard.CheckSoftwareValidity(start.Year, start.Month, start.Day, 13, out time, out days)));
            Assert.Equal("Software Validity", warning.Text);
            Assert.Equal("3天(D)", time);
        }

        [Fact]
        public void Cleaning_DeletesOldFilesAboveTheKeptCountAndOldFolders()
        {
            Directory.CreateDirectory(folder);
            // Five files are created, and the first three are set to 10 days old.
            for (int i = 0; i < 5; i++)
            {
                string file = Path.Combine(folder, i + ".log");
                File.WriteAllText(file, "");
                if (i < 3)
                    File.SetLastWriteTime(file, DateTime.Now.AddDays(-10));
            }
            // The two arguments are read as an age of 5 days and a kept count of 4. Only one of
            // the three old files may go here, leaving four; with a count of 0 every old file
            // goes.
            Assert.True(standard.CleanFiles(folder, 5, 4));
            Assert.Equal(4, Directory.GetFiles(folder).Length);
            Assert.True(standard.CleanFiles(folder, 5, 0));
            Assert.Equal(new[] { "3.log", "4.log" }, Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(n => n));

            Directory.CreateDirectory(Path.Combine(folder, "old", "inner"));
            Directory.CreateDirectory(Path.Combine(folder, "new"));
            // Creating "inner" updates the modification time of "old", so the old time is set
            // afterwards. CleanFolders then removes "old" along with its contents.
            Directory.SetLastWriteTime(Path.Combine(folder, "old"), DateTime.Now.AddDays(-10));
            Assert.True(standard.CleanFolders(folder, 5));
            Assert.Equal(new[] { "new" }, Directory.GetDirectories(folder).Select(Path.GetFileName));

            string missing = Path.Combine(folder, "missing");
            // A missing folder makes both cleaners return false after a message box with this
            // caption.
            Assert.Equal("StandardFunction Expection", FormHarness.MessageBoxCaption(() => Assert.False(standard.CleanFiles(missing, 5))));
            Assert.Equal("StandardFunction Expection", FormHarness.MessageBoxCaption(() => Assert.False(standard.CleanFolders(missing, 5))));
        }

        [Fact]
        public void FolderChoice_CancelledGivesMinusOne()
        {
            string path = null;
            // CloseDialog closes the folder browser unanswered, which counts as a cancel.
            Assert.NotNull(FormHarness.CloseDialog(() => path = standard.GetFolderPath(folder)));
            Assert.Equal("-1", path);
        }

        [Fact]
        public void MemoryUseAndAdminCheck_ReportThisProcess()
        {
            Assert.InRange(standard.GetSoftMemoryUsage(), 1, 100000);
            Assert.True(StandardOperation.RunAsAdmin());
        }

        [Fact]
        public void IniFile_SavesAndLoadsEachTypeKeepingTheRestOfTheFile()
        {
            var ini = new IniFileOperation(folder, "test.ini");
            // Neither the file nor its folder exists yet. ReadLines returns no lines, so the
            // default 7 goes through Convert.ToString and int.Parse.
            Assert.Equal(7, ini.LoadIniParam(eDataType.Int, 0, "A", "n", 7));
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                // de-DE uses a comma as the decimal separator. The double saved below must still
                // be written and read as "2.5" through the invariant culture.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                ini.SaveIniParam(eDataType.Int, 0, "A", "n", 42);
                ini.SaveIniParam(eDataType.Bool, 0, "A", "b", true);
                // The value contains "=" and spaces. ReadValue cuts at the first "=" only, so the
                // whole value comes back.
                ini.SaveIniParam(eDataType.String, 0, "B", "s", "名称 = x");
                ini.SaveIniParam(eDataType.Double, 0, "A", "d", 2.5);
                ini.SaveIniParam(eDataType.NoneType, 0, "B", "t", "raw");
                Assert.Equal(42, ini.LoadIniParam(eDataType.Int, 0, "A", "n", 0));
                Assert.Equal(true, ini.LoadIniParam(eDataType.Bool, 0, "A", "b", false));
                Assert.Equal("名称 = x", ini.LoadIniParam(eDataType.String, 0, "B", "s", ""));
                // The int default 0 is turned into a string and parsed as a double, so the result
                // is the double 2.5 or 0.0.
                Assert.Equal(2.5, ini.LoadIniParam(eDataType.Double, 0, "A", "d", 0));
                Assert.Equal("raw", ini.LoadIniParam(eDataType.NoneType, 0, "B", "t", ""));
                Assert.Equal(0.0, ini.LoadIniParam(eDataType.Double, 0, "A", "missing", 0));
                Assert.Equal(false, ini.LoadIniParam(eDataType.Bool, 0, "C", "missing", false));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }

            string path = Path.Combine(folder, "test.ini");
            // New keys go after the last line of their section, and a section that is missing is
            // added at the end. Convert.ToString writes the bool as "True". Replace removes the
            // carriage returns that File.WriteAllLines may add.
            Assert.Equal("[A]\nn=42\nb=True\nd=2.5\n[B]\ns=名称 = x\nt=raw\n", File.ReadAllText(path).Replace("\r", ""));
            // A comment sits before any section, and a blank line separates the two sections.
            File.WriteAllText(path, "; comment\n[A]\nx=1\n\n[B]\ny=2\n");
            // z lands right after x=1, before the blank line, because the insert position only
            // moves past non-blank lines.
            ini.SaveIniParam(eDataType.Int, 0, "A", "z", 3);
            // Key matching ignores case, so "Y" replaces "y=2" and the rewritten line takes the
            // new spelling.
            ini.SaveIniParam(eDataType.Int, 0, "B", "Y", 4);
            Assert.Equal("; comment\n[A]\nx=1\nz=3\n\n[B]\nY=4\n", File.ReadAllText(path).Replace("\r", ""));
        }
    }
}
