/*
 * Loads and saves the program's serial-port and display settings in a Windows INI file through the
 * kernel32 profile-string functions. The constructor fixes the file path once. Read and Write wrap
 * the native calls, and DeleteKey, DeleteSection and KeyExists are built on them by passing null
 * keys or values or an empty default. ReadConfig pulls each setting from its section with a
 * fallback default and converts the text to numbers or booleans. WriteConfig writes the same five
 * keys back as strings.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace PriroTix
{
    internal class IniFile   //ini文件操作类
    {
        /// <summary>
        /// Absolute path of the INI file, fixed at construction so later changes to the working
        /// directory do not redirect reads and writes.
        /// </summary>
        private readonly string iniPath;

        /// <summary>
        /// The Unicode entry points are bound, so keys and values travel as UTF-16 strings.
        /// </summary>
        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        private static extern long WritePrivateProfileString(string Section, string Key, string Value, string FilePath);

        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        private static extern int GetPrivateProfileString(string Section, string Key, string Default, StringBuilder RetVal, int Size, string FilePath);

        //声明读写INI文件的API函数

        private readonly string exeName = Path.ChangeExtension(Application.ExecutablePath, "");

        //以下为对INI文件的读写操作函数

        public IniFile(string IniPath = null)
        {
            // Without an argument the INI sits beside the executable with the same base name, e.g.
            // App.exe gives App.ini; a relative argument is resolved against the current directory
            // at this moment.
            iniPath = Path.GetFullPath(IniPath ?? Path.ChangeExtension(Application.ExecutablePath, ".ini"));
        }

        //读INI文件
        /// <summary>
        /// 读取配置文件
        /// </summary>
        /// <param name="Section">配置节，为空则为默认为模块名</param>
        /// <param name="Key">配置密钥</param>
        /// <param name="Default">无该配置密钥时返回的默认键值</param>
        /// <returns></returns>
        public string Read(string Key, string Default, string Section = null)
        {
            StringBuilder RetVal = new StringBuilder(255);
            // The buffer holds 255 characters, so longer stored values come back truncated; when
            // the key is missing, Default is copied into the buffer instead.
            GetPrivateProfileString(Section ?? exeName, Key, Default, RetVal, 255, iniPath);
            return RetVal.ToString();
        }

        /// <summary>
        /// 写入配置文件
        /// </summary>
        /// <param name="Key">配置密钥</param>
        /// <param name="Value">配置密钥的值</param>
        /// <param name="Section">配置节，为空则为默认为模块名</param>
        public void Write(string Key, string Value, string Section = null)
        {
            WritePrivateProfileString(Section ?? exeName, Key, Value, iniPath);
        }

        /// <summary>
        /// 删除配置键值
        /// </summary>
        /// <param name="Key"></param>
        /// <param name="Section">配置节，为空则默认为模块名</param>
        public void DeleteKey(string Key, string Section = null)
        {
            // Passing a null value to WritePrivateProfileString removes the key from the section.
            Write(Key, null, Section ?? exeName);
        }

        /// <summary>
        /// 删除整个配置节
        /// </summary>
        /// <param name="Section">配置节，为空则默认为模块名</param>
        public void DeleteSection(string Section = null)
        {
            // A null key makes WritePrivateProfileString remove the whole section with all its
            // keys.
            Write(null, null, Section ?? exeName);
        }

        /// <summary>
        /// 判断配置节中是否存在该配置
        /// </summary>
        /// <param name="Key"></param>
        /// <param name="Section"></param>
        /// <returns></returns>
        public bool KeyExists(string Key, string Section = null)
        {
            // A key whose stored value is empty reads back as "" just like a missing key, so it
            // also reports false.
            return Read(Key, null, Section).Length > 0;
        }

        /// <summary>
        /// 将十进制和十六进制类型的字符串强制转换成整型，不检测合法性
        /// </summary>
        /// <param name="sValue"></param>
        /// <param name="nDefVal"></param>
        /// <returns></returns>
        private int GetDecHex(string sValue, int nDefVal)
        {
            int nReturn;
            // Input such as " 0X1f " takes the hex branch and passes "1f" after trimming and
            // dropping the prefix; any other text goes to the decimal parse untrimmed.
            if (sValue.Trim().ToLower().StartsWith("0x"))
            {
                MainForm.StringToInt(sValue.Trim()[2..], out nReturn, nDefVal, true);   //十六进制
            }
            else
            {
                MainForm.StringToInt(sValue, out nReturn, nDefVal, false);    //十进制
            }

            return nReturn;
        }

        /// <summary>
        /// 获取Bool类型字符串，并转换成Bool类型
        /// </summary>
        /// <param name="sValue"></param>
        /// <returns></returns>
        private bool GetBoolean(string sValue)
        {
            bool bResult;
            try
            {
                // Accepts "True" or "false" in any letter case; text such as "1" or "yes" throws
                // FormatException and becomes false.
                bResult = Convert.ToBoolean(sValue);
            }
            catch (FormatException)
            {
                bResult = false;
            }
            return bResult;
        }

        /// <summary>
        /// 从ini配置文件读取配置
        /// </summary>
        /// <param name="tConfig"></param>
        public void ReadConfig(out MainForm.GSysConfig tConfig)
        {
            tConfig.portName = Read("Port", "COM1", "ComPort");       //串口号
            MainForm.StringToInt(Read("BaudRate", "19200", "ComPort"), out tConfig.baudRate, 19200, false);    //波特率
            MainForm.StringToInt(Read("Period", "1", "System"), out tConfig.nPeriod, 1, false);        //屏幕上显示数据的间隔时间（单位：秒）
            // A stored period of 0 or a negative number is raised to 1 second.
            if (tConfig.nPeriod < 1) tConfig.nPeriod = 1;
            tConfig.saveFile = GetBoolean(Read("Save", "False", "System"));        //保存数据文件
            tConfig.fileName = Read("FileName", "", "System");    //文件名
        }


        /// <summary>
        /// 写入ini配置文件
        /// </summary>
        /// <param name="tConfig"></param>
        public void WriteConfig(MainForm.GSysConfig tConfig)
        {
            Write("Port", tConfig.portName, "ComPort");       //串口号
            Write("BaudRate", tConfig.baudRate.ToString(), "ComPort");    //波特率
            Write("Period", tConfig.nPeriod.ToString(), "System");        //屏幕上显示数据的间隔时间（单位：秒）
            // bool.ToString writes "True" or "False", which GetBoolean reads back unchanged.
            Write("Save", tConfig.saveFile.ToString(), "System");        //保存数据文件
            Write("FileName", tConfig.fileName, "System");    //文件名
        }

    }
}
