/*
 * Makes the application run elevated: Main checks the current identity for the Administrators role
 * and, without it, relaunches its own assembly through the shell's runas verb and ends; with it,
 * runs MainForm.
 */
using System;
using System.Windows.Forms;

namespace IntelligentSoftware
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main()
        {
            //在主程序中加入如下代码用于提升权限并自动运行指定的路径下的可执行文件：
            System.Security.Principal.WindowsIdentity Id = System.Security.Principal.WindowsIdentity.GetCurrent();
            System.Security.Principal.WindowsPrincipal Principal = new System.Security.Principal.WindowsPrincipal(Id);

            // Under UAC, an administrator's unelevated token also fails this check, so the
            // relaunch path is taken.
            bool runAsAdmin = Principal.IsInRole(
                System.Security.Principal.WindowsBuiltInRole.Administrator
            );
            if (!runAsAdmin)
            {
                // 创建启动对象
                System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo(
                    System.Reflection.Assembly.GetEntryAssembly().CodeBase);
                // 设置启动动作,确保以管理员身份运行
                psi.UseShellExecute = true;
                psi.Verb = "runas";
                // 如果不是管理员，则启动UAC
                try
                {
                    // Throws if the elevation prompt is declined; the catch only reports it, and
                    // this instance still exits.
                    System.Diagnostics.Process.Start(psi);
                }
                catch (System.Exception)
                {
                    System.Windows.Forms.MessageBox.Show(@"Sorry!But I don't seem to start this program with administartor rights!");
                }
                // 退出
                Application.Exit();
            }
            else
            {
                Application.EnableVisualStyles();
                // Must run before any window is created, so it has to come before MainForm is
                // constructed.
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new MainForm());
            }
        }
    }
}
