/*
 * xUnit tests for IniFile on a random temporary path. They cover a full config round trip,
 * defaults for missing or invalid values, and single-key write, overwrite, read and delete.
 */
using System.IO;
using Xunit;

namespace PriroTix
{
    public class IniFileTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own file.
        /// </summary>
        private readonly string sPath = Path.GetTempPath() + Path.GetRandomFileName();
        /// <summary>
        /// saveFile is left false, which the defaults are expected to match.
        /// </summary>
        private readonly MainForm.GSysConfig tDefault = new MainForm.GSysConfig { portName = "COM1", baudRate = 19200, nPeriod = 1, fileName = "" };

        [Fact]
        public void ConfigRoundTrip()
        {
            MainForm.GSysConfig tConfig = new MainForm.GSysConfig { portName = "COM3", baudRate = 115200, nPeriod = 5, saveFile = true, fileName = "数据.txt" };
            new IniFile(sPath).WriteConfig(tConfig);
            new IniFile(sPath).ReadConfig(out MainForm.GSysConfig tRead);
            Assert.Equal(tConfig, tRead);
            // Checks that the saved text uses \n line endings and puts Port under [ComPort].
            Assert.Contains("[ComPort]\nPort=COM3\n", File.ReadAllText(sPath));
        }

        [Fact]
        public void ReadConfigDefaultsAndFallbacks()
        {
            new IniFile(sPath).ReadConfig(out MainForm.GSysConfig tConfig);
            Assert.Equal(tDefault, tConfig);
            // Each of these invalid values must read back as its default.
            File.WriteAllText(sPath, "[ComPort]\nBaudRate=abc\n[System]\nPeriod=0\nSave=yes\n");
            new IniFile(sPath).ReadConfig(out tConfig);
            Assert.Equal(tDefault, tConfig);
        }

        [Fact]
        public void KeyOperations()
        {
            IniFile tIni = new IniFile(sPath);
            tIni.Write("A", "1", "S");
            tIni.Write("B", "2", "S");
            tIni.Write("B", "22", "S");
            // With no section given, the key "C" is not visible in "S", so reading it there
            // returns "x".
            tIni.Write("C", "3");
            Assert.Equal("22", tIni.Read("B", null, "S"));
            Assert.Equal("x", tIni.Read("C", "x", "S"));
            tIni.DeleteKey("A", "S");
            Assert.False(tIni.KeyExists("A", "S"));
            Assert.True(tIni.KeyExists("B", "S"));
            // Removes the remaining key "B" together with its section.
            tIni.DeleteSection("S");
            Assert.False(tIni.KeyExists("B", "S"));
            Assert.Equal("3", tIni.Read("C", "x"));
        }
    }
}
