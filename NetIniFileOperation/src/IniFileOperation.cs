using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace NetIniFileOperation
{
    /// <summary>
    /// 参数类型，决定LoadIniParam返回值的类型
    /// </summary>
    public enum eDataType
    {
        NoneType = 0,
        Int = 1,
        Bool = 2,
        String = 3,
        Double = 4
    }

    /// <summary>
    /// Reads and writes a plain INI text file of "[Section]" and "Key=Value" lines in managed
    /// code. Numbers are written and read with the invariant culture.
    /// </summary>
    public class IniFileOperation
    {
        string strFilePath = "";

        public IniFileOperation(string FilePath, string FileName)
        {
            strFilePath = Path.Combine(FilePath, FileName);
        }

        /// <summary>
        /// 读取参数；文件、节或键不存在时返回默认值，两者都转换为DataType对应的类型
        /// </summary>
        public object LoadIniParam(eDataType DataType, int Index, string Section, string Key, object DefaultValue)
        {
            string strValue = ReadValue(Section, Key) ?? Convert.ToString(DefaultValue, CultureInfo.InvariantCulture);
            switch (DataType)
            {
                case eDataType.Int:
                    return int.Parse(strValue, CultureInfo.InvariantCulture);
                case eDataType.Bool:
                    return bool.Parse(strValue);
                case eDataType.Double:
                    return double.Parse(strValue, CultureInfo.InvariantCulture);
                default:
                    return strValue;
            }
        }

        /// <summary>
        /// 保存参数；只改动或添加这一个键，文件中其余内容保持不变
        /// </summary>
        public void SaveIniParam(eDataType DataType, int Index, string Section, string Key, object Value)
        {
            List<string> lines = new List<string>(ReadLines());
            string strLine = Key + "=" + Convert.ToString(Value, CultureInfo.InvariantCulture);

            int nSection = FindSection(lines, Section);
            if (nSection < 0)
            {
                lines.Add("[" + Section + "]");
                lines.Add(strLine);
            }
            else
            {
                // The key is looked for up to the next section; a new key goes after the section's
                // last line.
                int nInsert = nSection + 1;
                for (int i = nSection + 1; i < lines.Count && !IsSection(lines[i]); i++)
                {
                    if (IsKey(lines[i], Key))
                    {
                        lines[i] = strLine;
                        nInsert = -1;
                        break;
                    }
                    if (lines[i].Trim() != "")
                        nInsert = i + 1;
                }
                if (nInsert >= 0)
                    lines.Insert(nInsert, strLine);
            }

            Directory.CreateDirectory(Path.GetDirectoryName(strFilePath));
            File.WriteAllLines(strFilePath, lines);
        }

        private string ReadValue(string Section, string Key)
        {
            string[] lines = ReadLines();
            int nSection = FindSection(lines, Section);
            for (int i = nSection + 1; nSection >= 0 && i < lines.Length && !IsSection(lines[i]); i++)
            {
                if (IsKey(lines[i], Key))
                    return lines[i].Substring(lines[i].IndexOf('=') + 1).Trim();
            }
            return null;
        }

        /// <summary>
        /// The lines of the file, none when it or its folder is missing. (File.Exists is not used:
        /// under Mono it does not map the backslash paths that reading and writing map.)
        /// </summary>
        private string[] ReadLines()
        {
            try
            {
                return File.ReadAllLines(strFilePath);
            }
            catch (FileNotFoundException)
            {
                return new string[0];
            }
            catch (DirectoryNotFoundException)
            {
                return new string[0];
            }
        }

        private static int FindSection(IList<string> lines, string Section)
        {
            for (int i = 0; i < lines.Count; i++)
            {
                if (string.Equals(lines[i].Trim(), "[" + Section + "]", StringComparison.OrdinalIgnoreCase))
                    return i;
            }
            return -1;
        }

        private static bool IsSection(string strLine)
        {
            return strLine.TrimStart().StartsWith("[");
        }

        private static bool IsKey(string strLine, string Key)
        {
            int nEqual = strLine.IndexOf('=');
            return nEqual > 0 && string.Equals(strLine.Substring(0, nEqual).Trim(), Key, StringComparison.OrdinalIgnoreCase);
        }
    }
}
