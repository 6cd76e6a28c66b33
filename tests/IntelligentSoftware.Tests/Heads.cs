using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace IntelligentSoftware.Tests
{
    /// <summary>
    /// Runs the serial device stand-in (stubs/serial/heads.sh) for the given port numbers in the
    /// working directory, where the program opens its COMn ports.
    /// </summary>
    public class Heads : IDisposable
    {
        readonly Process process;
        readonly StringBuilder output = new StringBuilder();

        public Heads(params int[] ports)
        {
            string root = Directory.GetCurrentDirectory();
            while (!File.Exists(Path.Combine(root, "stubs/serial/heads.sh")))
                root = Path.GetDirectoryName(root);
            process = new Process
            {
                StartInfo = new ProcessStartInfo("bash", Path.Combine(root, "stubs/serial/heads.sh") + " . " + string.Join(" ", ports))
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true
                }
            };
            process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            process.Start();
            process.BeginOutputReadLine();
            Assert.True(FormHarness.WaitFor(() => ports.All(p => File.Exists("COM" + p + ".dev"))));
        }

        /// <summary>What the program wrote to COMn, as hex text.</summary>
        public string Received(int port)
        {
            string prefix = "COM" + port + ": ";
            lock (output)
                return string.Join(" ", output.ToString().Split('\n').Where(l => l.StartsWith(prefix)).Select(l => l.Substring(prefix.Length).Trim()));
        }

        /// <summary>Writes a frame from the head on COMn to the program.</summary>
        public void Send(int port, string hex)
        {
            byte[] bytes = hex.Split(' ').Select(b => Convert.ToByte(b, 16)).ToArray();
            using (var device = new FileStream("COM" + port + ".dev", FileMode.Open, FileAccess.Write))
                device.Write(bytes, 0, bytes.Length);
        }

        public void Dispose()
        {
            Process.Start("kill", "-TERM " + process.Id).WaitForExit();
            process.WaitForExit(3000);
        }
    }
}
