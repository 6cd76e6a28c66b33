using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IntelligentSoftware.Tests
{
    /// <summary>
    /// Shows the program's own MainForm (its Load runs MainForm_Load) with settings read from a
    /// CommunicationParameter.ini in Application.StartupPath, and removes the ini file and logs when
    /// disposed.
    /// </summary>
    public class FormHarness : IDisposable
    {
        public static readonly string IniPath = Path.Combine(Application.StartupPath, "CommunicationParameter.ini");
        public static readonly string LogFolder = Path.Combine(Application.StartupPath, "LocalLog");
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        public MainForm Form;

        /// <param name="ini">Text of the ini file; null starts again from the file as the last form left it.</param>
        public FormHarness(string ini)
        {
            if (ini != null)
                File.WriteAllText(IniPath, ini);
            Form = new MainForm();
            Form.Show();
        }

        /// <summary>Closes the window and starts it again from the saved ini file.</summary>
        public void Restart()
        {
            Form.Close();
            Form.Dispose();
            Form = new MainForm();
            Form.Show();
        }

        public Parameters Params => Get<Parameters>("allParams");

        public T Get<T>(string field) => (T)Form.GetType().GetField(field, Any).GetValue(Form);

        public object Call(string method, params object[] args) => Invoke(Form, method, args);

        /// <summary>Calls a control's event handler as the control would.</summary>
        public object Handle(string handler) => Call(handler, Form, EventArgs.Empty);

        /// <summary>Calls a private method of the object, or a static one of the type given.</summary>
        public static object Invoke(object target, string method, params object[] args)
        {
            Type type = target as Type ?? target.GetType();
            try
            {
                return type.GetMethod(method, Any).Invoke(target is Type ? null : target, args);
            }
            catch (TargetInvocationException ex)
            {
                throw ex.InnerException;
            }
        }

        /// <summary>
        /// Runs the action and closes the dialog it opens (a message box, the About dialog...),
        /// returning that dialog, or null when none opened.
        /// </summary>
        public static Form CloseDialog(Action action)
        {
            Form dialog = null;
            Form[] before = Application.OpenForms.Cast<Form>().ToArray();
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                Form open = Application.OpenForms.Cast<Form>().FirstOrDefault(f => !before.Contains(f) && f.Visible);
                if (open != null)
                {
                    timer.Stop();
                    dialog = open;
                    open.Close();
                }
            };
            timer.Start();
            action();
            timer.Stop();
            return dialog;
        }

        /// <summary>Caption of the message box that the action shows, or null.</summary>
        public static string MessageBoxCaption(Action action) => CloseDialog(action)?.Text;

        /// <summary>Pumps the window's messages until the condition holds or the time is up.</summary>
        public static bool WaitFor(Func<bool> condition, int milliseconds = 5000)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > milliseconds)
                    return false;
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return true;
        }

        public static string IniText => File.Exists(IniPath) ? File.ReadAllText(IniPath) : "";

        public static IEnumerable<string> LogLines =>
            Directory.Exists(LogFolder) ? Directory.GetFiles(LogFolder).SelectMany(File.ReadAllLines) : new string[0];

        public void Dispose()
        {
            if (Params.bRefreshing)
            {
                // The refresh threads end on their next pass; they may wait on this thread meanwhile.
                Call("CloseAllComms");
                WaitFor(() => false, 1200);
            }
            Form.Close();
            Form.Dispose();
            File.Delete(IniPath);
            if (Directory.Exists(LogFolder))
                Directory.Delete(LogFolder, true);
        }
    }
}
