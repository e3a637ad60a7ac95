/*
 * Builds a two-column settings window with a label beside each input, fills the inputs from
 * IniFile.ReadConfig when the form is constructed, and on close parses them back into a GSysConfig
 * that goes to IniFile.WriteConfig. Numeric text that does not parse is replaced by a fixed
 * default through StringToInt, so closing never fails on bad input.
 */
using System.Globalization;
using System.Windows.Forms;

namespace PriroTix
{
    public class MainForm : Form   //主窗口：显示并编辑配置
    {
        public struct GSysConfig    //系统配置
        {
            public string portName;     //串口号
            public int baudRate;        //波特率
            public int nPeriod;         //显示数据的间隔（秒）
            public bool saveFile;       //保存数据文件
            public string fileName;     //文件名
        }

        private readonly IniFile iniFile = new IniFile();
        private readonly TextBox txtPort = new TextBox(), txtBaudRate = new TextBox(), txtPeriod = new TextBox(), txtFileName = new TextBox();
        private readonly CheckBox chkSave = new CheckBox();

        public MainForm()
        {
            Text = "PriroTix";
            Width = 350;
            Height = 220;
            TableLayoutPanel tPanel = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2 };
            string[] sLabels = { "串口号", "波特率", "显示间隔（秒）", "保存数据文件", "文件名" };
            // Must stay in the same order as sLabels, because the loop pairs them by index and the
            // two-column panel puts each label beside its control.
            Control[] tControls = { txtPort, txtBaudRate, txtPeriod, chkSave, txtFileName };
            for (int i = 0; i < sLabels.Length; i++)
            {
                tPanel.Controls.Add(new Label { Text = sLabels[i], AutoSize = true });
                tControls[i].Width = 200;
                tPanel.Controls.Add(tControls[i]);
            }
            Controls.Add(tPanel);

            iniFile.ReadConfig(out GSysConfig tConfig);     //读取配置并显示
            txtPort.Text = tConfig.portName;
            txtBaudRate.Text = tConfig.baudRate.ToString();
            txtPeriod.Text = tConfig.nPeriod.ToString();
            chkSave.Checked = tConfig.saveFile;
            txtFileName.Text = tConfig.fileName;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)    //关闭窗口时保存配置
        {
            // The struct counts as fully assigned because StringToInt's out parameters set the two
            // integers.
            GSysConfig tConfig;
            tConfig.portName = txtPort.Text;
            // Text such as "abc" saves 19200. Hex parsing is off, so "1C200" also falls back.
            StringToInt(txtBaudRate.Text, out tConfig.baudRate, 19200, false);
            StringToInt(txtPeriod.Text, out tConfig.nPeriod, 1, false);
            tConfig.saveFile = chkSave.Checked;
            tConfig.fileName = txtFileName.Text;
            iniFile.WriteConfig(tConfig);
            // The base call comes after saving and raises FormClosing for any subscribers.
            base.OnFormClosing(e);
        }

        public static void StringToInt(string sValue, out int nValue, int nDefVal, bool bHex)   //十进制或十六进制（不带0x）字符串转整型，不合法时取默认值
        {
            // Uses the invariant culture. In hex mode "FF" gives 255, and a "0x" prefix makes
            // parsing fail, so the default is used.
            if (!int.TryParse(sValue, bHex ? NumberStyles.HexNumber : NumberStyles.Integer, CultureInfo.InvariantCulture, out nValue))
            {
                nValue = nDefVal;
            }
        }
    }
}
