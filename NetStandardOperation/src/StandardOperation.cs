/*
 * Gathers general helpers for a Windows Forms program: it reads process memory and machine
 * identifiers through WMI, encrypts and decrypts strings with AES under one class-level key,
 * formats time spans, waits while pumping UI messages, picks folders, prunes old files and
 * subfolders, checks a validity period, converts between hex text and bytes, relaunches itself
 * elevated, and appends a CRC16 to byte commands. The two cipher methods share the key field and a
 * layout where the IV comes before the ciphertext, so DecryptString reads exactly what
 * EncryptString writes. AddCrcCheck chains CRC16, CRC16ToStrHex and StringToByte in that order.
 * Several methods report failure with a MessageBox or a sentinel string such as "-1" instead of
 * throwing.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.IO;
using System.Management;

namespace NetStandardOperation
{
    /// <summary>
    /// Holds no instance state; the static key is the only field, so a new instance behaves the
    /// same as any other.
    /// </summary>
    public class StandardOperation
    {
        //AES密钥(16字节,加密与解密共用);每次加密随机生成IV,写在密文之前
        private static readonly byte[] key = { 0x7D, 0x45, 0x71, 0x5D, 0x6A, 0x51, 0x33, 0x3C, 0x36, 0x5D, 0x76, 0x07, 0x3C, 0xA4, 0xB1, 0x60 };

        /// <summary>
        /// 获取当前程序占用的内存大小,软件发布后通过该功能追踪软件的使用状况,若占用内存过大则认为软件中存在内存泄漏
        /// </summary>
        /// <returns></returns>
        public double GetSoftMemoryUsage()
        {
            // WorkingSet64 is in bytes, and dividing by 1024 twice gives mebibytes, e.g.
            // 52,428,800 bytes returns 50.0.
            return System.Diagnostics.Process.GetCurrentProcess().WorkingSet64 / 1024d / 1024d;
        }

        /// <summary>
        /// 获取计算机序列号
        /// </summary>
        /// <returns></returns>
        public string GetPcSerialNumber()
        {
            // The first BIOS instance with a non-null SerialNumber is returned, and later
            // instances are not read.
            ManagementObjectSearcher Searcher = new ManagementObjectSearcher("select * from Win32_BIOS");
            ManagementObjectCollection Collection = Searcher.Get();
            foreach (ManagementObject obj in Collection)
            {
                try
                {
                    if (obj.GetPropertyValue("SerialNumber") != null)
                    {
                        return obj["SerialNumber"].ToString();
                    }
                }
                catch (Exception err)
                {
                    // On an exception the message text itself is returned in place of a serial
                    // number.
                    return err.Message;
                }
            }

            // Reached only when no BIOS instance had a non-null serial number.
            return "-1";
        }
        /// <summary>
        /// 获取CPU编号
        /// </summary>
        /// <returns></returns>
        public string GetCpuSerialNum()
        {
            //查询CPU的编号
            string strCPUNum = "";
            // Only the first processor instance is read because the loop breaks after it; with no
            // instances the empty string is returned.
            ManagementClass mc = new ManagementClass("win32_processor");
            ManagementObjectCollection moc = mc.GetInstances();
            foreach (ManagementObject mo in moc)
            {
                strCPUNum = mo["processorid"].ToString();//读出序列号。

                break;
            }
            return strCPUNum;
        }
        /// <summary>
        /// 加密函数
        /// </summary>
        /// <param name="strContent"></param>
        /// <returns></returns>
        public string EncryptString(string strContent)
        {
            // Encoding.Default is used here and in DecryptString, so text only round-trips when
            // both sides run with the same default encoding.
            byte[] content = System.Text.Encoding.Default.GetBytes(strContent);
            MemoryStream ms = new MemoryStream();
            // Aes.Create makes a fresh random IV on each call, so encrypting the same text twice
            // gives different output.
            Aes aes = Aes.Create();
            // The 16-byte IV is written first, and DecryptString takes it back from the first 16
            // bytes.
            ms.Write(aes.IV, 0, aes.IV.Length);
            // Passing the shared key replaces the random key of the Aes instance; the default mode
            // is CBC with PKCS7 padding.
            ICryptoTransform encrypt = aes.CreateEncryptor(key, aes.IV);
            CryptoStream cs = new CryptoStream(ms, encrypt, CryptoStreamMode.Write);
            cs.Write(content, 0, content.Length);
            // FlushFinalBlock writes the padded last block. For 5 input bytes the stream holds 16
            // IV bytes plus 16 cipher bytes, 32 bytes that encode to 44 Base64 characters.
            cs.FlushFinalBlock();
            byte[] Result = ms.ToArray();
            string outStr = Convert.ToBase64String(Result);
            return outStr;
        }

        /// <summary>
        /// 解密函数
        /// </summary>
        /// <param name="strContent"></param>
        /// <returns></returns>
        public string DecryptString(string strContent)
        {
            byte[] content = Convert.FromBase64String(strContent);
            // The stream skips the IV prefix and covers only the ciphertext; input of fewer than
            // 16 decoded bytes makes this constructor throw.
            MemoryStream ms = new MemoryStream(content, 16, content.Length - 16);
            Aes aes = Aes.Create();
            // The IV is the first 16 bytes, and the key must match the one used by EncryptString.
            ICryptoTransform decrypt = aes.CreateDecryptor(key, content.Take(16).ToArray());
            CryptoStream cs = new CryptoStream(ms, decrypt, CryptoStreamMode.Read);
            Byte[] bytes = new Byte[200];
            MemoryStream ms1 = new MemoryStream();
            int readlen = 0;
            // Plaintext is read in 200-byte chunks until Read returns 0, and the decryptor strips
            // the padding.
            while ((readlen = cs.Read(bytes, 0, bytes.Length)) > 0)
            {
                ms1.Write(bytes, 0, readlen);
            }
            string outStr = System.Text.Encoding.Default.GetString(ms1.ToArray());

            return outStr;
        }

        /// <summary>
        /// 计算两个日期之间的差异，返回值至毫秒单位
        /// </summary>
        /// <param name="Start">开始时间</param>
        /// <param name="End">结束时间</param>
        /// <returns></returns>
        public string CalculateTimeMs(DateTime Start, DateTime End)
        {
            TimeSpan m_start = new TimeSpan(Start.Ticks);
            TimeSpan m_end = new TimeSpan(End.Ticks);
            // Duration makes the difference non-negative, so the order of Start and End doesn't
            // matter.
            TimeSpan ts = m_start.Subtract(m_end).Duration();

            // Three decimals are kept, e.g. a 1.5 second gap gives "1500.000ms".
            string RunTime = ts.Duration().TotalMilliseconds.ToString("F3") + "ms";

            return RunTime;
        }

        /// <summary>
        /// 延时(毫秒)函数
        /// </summary>
        /// <param name="MiliSecond">延时时长</param>
        public void Delayms(int MiliSecond)
        {
            int startTick = Environment.TickCount;
            // Polls the millisecond tick count and calls DoEvents, so the UI keeps handling
            // messages while the caller waits; a zero or negative duration returns at once.
            while (Math.Abs(Environment.TickCount - startTick) < MiliSecond)
            {
                Application.DoEvents();
            }
        }

        /// <summary>
        /// 选择系统文件夹路径
        /// </summary>
        /// <param name="DefaultPath">默认浏览对话框展示路径</param>
        /// <returns></returns>
        public string GetFolderPath(string DefaultPath = "")
        {
            // Three outcomes: the chosen path, "-1" when the dialog is not confirmed with OK, or
            // "" when OK is pressed with no selected path.
            string F_Path = "";
            FolderBrowserDialog fbd = new FolderBrowserDialog();
            // An empty default leaves the starting folder of the dialog unchanged.
            if (DefaultPath != "") fbd.SelectedPath = DefaultPath; //默认浏览路径
            fbd.Description = "请选择一个文件夹\nPlease Select a folder"; //窗口提示语
            if (fbd.ShowDialog() == DialogResult.OK) //showdialog焦于获取(模态对话框)是否点击了对话框中的确定按钮---用来验证输出文件是否已经配置好
            {
                if (fbd.SelectedPath != "")
                {
                    F_Path = fbd.SelectedPath;
                }

            }
            else
            {
                F_Path = "-1";
            }
            return F_Path;
        }

        /// <summary>
        /// 清除指定路径文件
        /// </summary>
        /// <param name="RootPath">路径</param>
        /// <param name="Days">日期</param>
        /// <param name="KeepFiles">最少保留文件数</param>
        /// <returns></returns>
        public bool CleanFiles(string RootPath, int Days, int KeepFiles = 10)
        {
            // A missing directory is reported with a message box and false instead of an
            // exception.
            if (!Directory.Exists(RootPath))
            {
                MessageBox.Show("指定路径[" + RootPath + "]不存在,清理失败!\nSpecific Path[" + RootPath + "] does not exist!\nClear File Failed!", "StandardFunction Expection");
                return false;
            }

            DirectoryInfo folder = new DirectoryInfo(RootPath);
            // Only top-level files are listed, so files in subfolders are never deleted here.
            FileInfo[] files = folder.GetFiles();
            int remaining = files.Count();

            foreach (FileInfo file in files)
            {
                // Deletion stops once the count reaches KeepFiles, so no more than files minus
                // KeepFiles are removed; with 15 files and KeepFiles 10, at most 5 go. Files are
                // taken in the order GetFiles returns them.
                if (remaining <= KeepFiles)
                {
                    break;
                }
                // A file is eligible when last written more than Days days before now; Days 0
                // makes any earlier write eligible.
                if (file.LastWriteTime < DateTime.Now.AddDays(-Days))
                {
                    file.Delete();
                    remaining--;
                }
            }
            return true;
        }

        /// <summary>
        /// 清除指定路径下的文件夹
        /// </summary>
        /// <param name="FolderPath"></param>
        /// <param name="Days"></param>
        /// <returns></returns>
        public bool CleanFolders(string FolderPath, int Days)
        {
            if (!Directory.Exists(FolderPath))
            {
                MessageBox.Show("指定路径[" + FolderPath + "]不存在,清理失败!\nSpecific Path[" + FolderPath + "] does not exist!\nClear File Failed!", "StandardFunction Expection");
                return false;
            }
            DirectoryInfo folder = new DirectoryInfo(FolderPath);
            // Only direct subfolders are checked, and each one old enough is deleted with
            // everything inside it.
            DirectoryInfo[] dirs = folder.GetDirectories();
            foreach (DirectoryInfo dir in dirs)
            {
                if (dir.LastWriteTime < DateTime.Now.AddDays(-Days))
                    dir.Delete(true);///是否递归删除
            }
            return true;
        }

        /// <summary>
        /// 检查软件有效期
        /// 如果有效剩余天数小于5，则提示有效截至日期
        /// </summary>
        /// <param name="StartYear"> 开始年份 </param>
        /// <param name="StartMonth"> 开始月份 </param>
        /// <param name="StartDay"> 开始日 </param>
        /// <param name="ValidDays"> 有效时间长度 </param>
        /// <param name="RemainingTime"> 输出需要显示的剩余时间 </param>
        /// <param name="RemainingDays"> 剩余有效日期 </param>
        /// <returns></returns>
        public bool CheckSoftwareValidity(int StartYear, int StartMonth, int StartDay, int ValidDays, out string RemainingTime, out int RemainingDays)
        {
            RemainingTime = "";
            RemainingDays = 0;

            Int64 now = System.DateTime.Now.Ticks;     //获取时间的刻度
            int Remaining;

            // Invalid year, month or day values make this constructor throw.
            System.DateTime past = new DateTime(StartYear, StartMonth, StartDay);
            Int64 last = past.Ticks;

            System.TimeSpan timeout;
            // A start date at or after now returns false with RemainingDays 0 and an empty
            // RemainingTime.
            if (last >= now) return false;
            timeout = System.DateTime.Now - past;

            // timeout.Days counts whole elapsed days. With ValidDays 30 and a start 27.5 days ago,
            // Remaining is 30 minus 27 = 3, the warning is shown and RemainingTime is "3天(D)".
            Remaining = ValidDays - timeout.Days;
            RemainingDays = Remaining;
            if (Remaining >= 0)
            {
                if (Remaining <= 5)
                {
                    string en = "The software is only valid for " + Remaining.ToString() + " days,\nplease contact supplier!\n";
                    string ch = "软件使用有效期剩余 " + Remaining.ToString() + " 天,请联系供应商!";
                    MessageBox.Show(ch + en, "Software Validity");
                }
                // Years use 365 days and drop the rest, so 400 remaining days gives "1年(Y)".
                int year = (Remaining) / 365;
                if (year != 0)
                    RemainingTime = year.ToString() + "年(Y)";
                else
                    RemainingTime = Remaining.ToString() + "天(D)";
                return true;
            }
            else
            {
                // After expiry RemainingDays is negative and shown as is, e.g. "-2天(D)".
                RemainingTime = Remaining.ToString() + "天(D)";
                return false;
            }
        }

        /// <summary>
        /// 16进制字符串转换为byte数组
        /// </summary>
        /// <param name="hs"></param>
        /// <returns></returns>
        public byte[] HexStringToBytes(string hs)
        {
            // Expects bytes split by single spaces, e.g. "0A 1F" gives {0x0A, 0x1F}; doubled
            // spaces leave an empty token that makes Convert.ToByte fail.
            string[] hex = hs.Trim().Split(' ');
            byte[] buffer = new byte[hex.Length];
            for (int i = 0; i < hex.Length; i++)
            {
                buffer[i] = Convert.ToByte(hex[i], 16);
            }
            return buffer;
        }

        /// <summary>
        /// 将接收到的byte数据转成字符串数据（带十六进制格式）
        /// </summary>
        /// <param name="receivedData"></param>
        /// <param name="btLength"></param>
        /// <returns></returns>
        public string ByteToHexString(byte[] receivedData, int btLength = 0)
        {
            int strLen = receivedData.Length;
            // btLength 0 means the whole array; any other value formats only that many leading
            // bytes.
            if (btLength != 0) strLen = btLength;
            System.Text.StringBuilder response = new System.Text.StringBuilder(strLen * 3);
            foreach (Byte b in receivedData.Take(strLen))
            {
                // Each byte becomes two hex digits and a space, then all is uppercased: {0x0a,
                // 0xff} gives "0A FF " with a trailing space, which HexStringToBytes accepts
                // because it trims.
                response.Append(Convert.ToString(b, 16).PadLeft(2, '0') + " ");
            }
            return response.ToString().ToUpper();
        }

        /// <summary>
        /// 管理员权限
        /// </summary>
        /// <returns></returns>
        public static bool RunAsAdmin()
        {
            System.Security.Principal.WindowsIdentity identity =
                System.Security.Principal.WindowsIdentity.GetCurrent();
            System.Security.Principal.WindowsPrincipal principal =
                        new System.Security.Principal.WindowsPrincipal(identity);
            bool hasAdministrativeRight =
                principal.IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator);
            // When not elevated, a new copy of the executable is started with the "runas" verb,
            // and Application.Exit is called whether that start succeeded or failed, then false is
            // returned.
            if (!hasAdministrativeRight)
            {
                System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo(Application.ExecutablePath);
                psi.UseShellExecute = true;
                psi.Verb = "runas";
                try
                {
                    System.Diagnostics.Process.Start(psi);
                }
                catch (Exception)
                {
                    MessageBox.Show("Sorry, but I don't seem to be able to start this program with administrator rights!");
                }
                Application.Exit();
                return hasAdministrativeRight;
            }
            else return hasAdministrativeRight;

        }

        /// <summary>
        /// Computes CRC-16 with reflected polynomial 0xA001, initial value 0xFFFF and no final XOR,
        /// the Modbus parameter set; an empty array returns 0xFFFF.
        /// </summary>
        private UInt16 CRC16(Byte[] pDataBytes)
        {
            UInt16 uCrcValue = 0xFFFF;
            UInt16 uCrcSpace = 0xA001;  //CRC多项式

            for (int i = 0; i < pDataBytes.Length; i++)
            {
                // Each byte is XORed into the low eight bits before its eight shift steps.
                uCrcValue = (UInt16)(uCrcValue ^ pDataBytes[i]);

                for (int j = 0; j < 8; j++)//由最低位开始判断一个字节每一位是“1”还是“0”
                {
                    if (((uCrcValue) & 0x0001) == 1) // 如果最低位为"1",向右移位后与0xA001进行异或 
                    {
                        uCrcValue = (UInt16)(uCrcValue >> 1);
                        uCrcValue = (UInt16)(uCrcValue ^ uCrcSpace);
                    }
                    else
                    {
                        uCrcValue = (UInt16)(uCrcValue >> 1);
                    }
                }

            }

            return uCrcValue;

        }

        private string CRC16ToStrHex(Byte[] Command)
        {
            UInt16 resCRC16 = CRC16(Command);
            // Always four uppercase hex digits, high byte first, e.g. 0x4B37 gives "4B37".
            String cReStr = resCRC16.ToString("X4");
            return cReStr;


        }


        public byte[] StringToByte(string str)
        {
            // Odd-length text gets a trailing '0', so "ABC" becomes "ABC0" and yields {0xAB,
            // 0xC0}; unlike HexStringToBytes, no separators are allowed.
            if (str.Length % 2 != 0)
            {
                str += "0";
            }
            byte[] btArray = new byte[str.Length / 2];
            for (int i = 0; i < btArray.Length; i++)
            {
                btArray[i] = Convert.ToByte(str.Substring(i * 2, 2), 16);
            }
            return btArray;
        }

        /// <summary>
        /// Returns a new array of the command followed by two CRC bytes, and leaves the input array
        /// unchanged.
        /// </summary>
        public byte[] AddCrcCheck(byte[] btCommand)
        {
            string stringCRC16 = CRC16ToStrHex(btCommand);

            // The CRC string always has four digits, so btCrc holds exactly two bytes, high byte
            // first.
            byte[] btCrc = StringToByte(stringCRC16);

            byte[] btFinal = new byte[btCommand.Count() + 2];

            for (int i = 0; i < btCommand.Count(); i++)
            {
                btFinal[i] = btCommand[i];
            }
            int n = 0;
            // For CRC 0x4B37 on a 6-byte command, the 8-byte result ends with 0x4B then 0x37.
            for (int i = btCommand.Count(); i < btFinal.Count(); i++)
            {
                btFinal[i] = btCrc[n];
                n++;
            }
            return btFinal;
        }
    }
}
