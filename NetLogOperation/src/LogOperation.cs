/*
 * Logs timestamped messages to up to four bound RichTextBox controls and to one appended text file
 * per day and mode. Callers bind the boxes once through GetRTextBox, then call WriteAllLog, which
 * sends the message to the UI path and the file path independently. The static flags and custom
 * root path are shared by every caller and read on each write, so changing them affects the next
 * message.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;


namespace NetLogOperation
{
    public class LogOperation
    {
        #region Member variable area

        /// <summary>
        /// Interface 时间是否简化显示
        /// </summary>
        public static bool bUIShowLessTime = false;

        /// <summary>
        /// 后台Log 时间是否显示，默认显示
        /// </summary>
        public static bool bBGShowNoTime = false;

        /// <summary>
        /// 自定义保存Log根目录位置，为空显示应用目录
        /// </summary>
        public static string strCustomRootPath = "";

        /// <summary>
        /// Box 1 receives mode 0 messages and also the error text from failed file writes.
        /// </summary>
        private static RichTextBox richTextbox1;

        private static RichTextBox richTextbox2;

        private static RichTextBox richTextbox3;

        private static RichTextBox richTextbox4;

        #endregion Member variable area

        /// <summary>
        /// Replaces all four bindings on each call, so any box omitted here becomes null and its
        /// mode stops showing output.
        /// </summary>
        public static void GetRTextBox(RichTextBox rTextBox1, RichTextBox rTextBox2 = null,
            RichTextBox rTextBox3 = null, RichTextBox rTextBox4 = null)
        {
            richTextbox1 = rTextBox1;
            richTextbox2 = rTextBox2;
            richTextbox3 = rTextBox3;
            richTextbox4 = rTextBox4;
        }

        /// <summary>
        /// 写LOG记录
        /// </summary>
        /// <param name="strContent">Log内容</param>
        /// <param name="col">颜色</param>
        public static void WriteAllLog(string strContent, Color col, bool isUILog = true, bool isBGLog = true, int mode = 0)
        {
            if (isUILog)
                WriteUILog(strContent, col, mode);
            if (isBGLog)
                WriteBGLog(strContent, mode);
        }

        private static void WriteUILog(string strContent, Color col, int mode = 0)
        {
            // deal ui Log
            DateTime dtNow = DateTime.Now;
            // The stamp ends in a colon with no space, so text follows it directly.
            string strTime = dtNow.ToString("yyyy-MM-dd HH:mm:ss.fff:");
            if (bUIShowLessTime)//是否保存短时间格式
                strTime = dtNow.ToString("HH:mm:ss.fff:");

            // Modes map 0 to box 1, 1 to box 2, 3 to box 3 and 4 to box 4; mode 2 or any other
            // value shows nothing, though the file write still happens.
            switch (mode)
            {
                case 0:
                    SetRichTextBoxTextCol(richTextbox1, strTime + strContent, col);
                    break;
                case 1:
                    SetRichTextBoxTextCol(richTextbox2, strTime + strContent, col);
                    break;
                case 3:
                    SetRichTextBoxTextCol(richTextbox3, strTime + strContent, col);
                    break;
                case 4:
                    SetRichTextBoxTextCol(richTextbox4, strTime + strContent, col);
                    break;
            }
        }

        private static void WriteBGLog(string strContent, int mode = 0)
        {
            // deal local Log

            try
            {
                //生成路径
                string strLogPath = Application.StartupPath + "\\LocalLog";
                // A custom root replaces the LocalLog folder outright and is joined by plain
                // concatenation, so a trailing backslash on it ends up doubled in the path.
                if (strCustomRootPath != "")//是否自定义保存Log位置
                    strLogPath = strCustomRootPath;

                string strPath = DateTime.Now.ToString("yyyy-MM-dd");

                // For mode 1 this yields "<root>\yyyy-MM-dd Run Log1.log", so each day and each
                // mode gets its own file.
                string strFPath = strLogPath + string.Format("\\{0} Run Log{1}.log", strPath, mode);

                // 文件夹判断操作
                if (!System.IO.Directory.GetParent(strFPath).Exists)
                    System.IO.Directory.GetParent(strFPath).Create();
                //写日志操作
                string strTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff:");
                if (bBGShowNoTime)
                    strTime = "";//后台Log不需要显示时间

                strContent = strTime + strContent;
                // Opens in append mode and writes one line per call, closing the file again
                // straight after.
                using (StreamWriter sw = new StreamWriter(strFPath, true))
                {
                    sw.WriteLine(strContent);
                    sw.Close();
                    sw.Dispose();
                }
            }
            catch (Exception ex)
            {
                // Only reaches box 1, because mode defaults to 0. If that box was never set, the
                // error is dropped. This calls WriteUILog rather than WriteAllLog, so a failing
                // write can never loop back into another file write.
                WriteUILog("Exception of Writing local log:" + ex.Message + " ", Color.Red);
            }
        }

        /// <summary>
        /// 在指定的RichTextBox里以指定的颜色显示 
        /// </summary>
        /// <param name="richTextBox">WinForm的RichTextBox控件</param>
        /// <param name="strText">要显示的字符串</param>
        /// <param name="color">字符串的颜色</param>
        private static void SetRichTextBoxTextCol(RichTextBox richTextBox, string strText, Color color)
        {
            // A null box means that mode was never bound, and the message is dropped silently.
            if (richTextBox == null)
                return;

            // Calls from a worker thread are marshalled with Invoke, which blocks the caller until
            // the UI thread has appended the text.
            if (richTextBox.InvokeRequired)//线程不安全
            {
                Action action = () =>
                {
                    // The newline goes in before SelectionColor is set, so only the new text takes
                    // the color; it also leaves the box's first line empty.
                    richTextBox.AppendText("\n");
                    richTextBox.SelectionColor = color;
                    richTextBox.AppendText(strText);
                    richTextBox.ScrollToCaret();
                    // At 500 lines the whole box is cleared rather than trimmed, so older entries
                    // survive only in the file.
                    if (richTextBox.Lines.Count() >= 500)
                    {
                        richTextBox.Clear();
                    }
                };
                richTextBox.Invoke(action);
            }
            else
            {
                richTextBox.AppendText("\n");
                richTextBox.SelectionColor = color;
                richTextBox.AppendText(strText);
                richTextBox.ScrollToCaret();
                if (richTextBox.Lines.Count() >= 500)
                    richTextBox.Clear();
            }
        }
    }
}
