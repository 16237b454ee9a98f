/*
 * Checks the settings file round trip: keys written through IniFile are encrypted with
 * AESFileClass, and only an intact file that EncryptFile wrote decrypts back to the same values. A
 * second test shows that plain, altered or missing inputs are refused and leave no output file. A
 * third test covers IniFile's rules for reading absent keys and rewriting existing ones.
 */
using System;
using System.IO;
using AESFile;
using INI;
using Xunit;

namespace MassTool.Tests
{
    public class SettingsFileTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own fresh temporary
        /// folder, which Dispose deletes with everything in it.
        /// </summary>
        private readonly string folder = Directory.CreateTempSubdirectory("masstool").FullName;

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void ExportedSettingsReadBackAfterEncryptionAsImportReadsThem()
        {
            // Written key by key as ExportButton_OnClick writes a port device, then encrypted.
            string plain = Path.Combine(folder, "dev");
            string cfg = plain + ".cfg";
            var export = new IniFile(plain);
            export.IniWriteValue("DEVICEINFORMATION", "NAME", "tGW-718");
            export.IniWriteValue("DEVICEINFORMATION", "FWVER", "B1.6.2");
            export.IniWriteValue("DEVICEINFORMATION", "PORTNUM", "1");
            export.IniWriteValue("DEVICEINFORMATION", "TYPE", "0");
            export.IniWriteValue("Login", "INDEX", "0");
            export.IniWriteValue("Login", "CGI", "login.cgi?webpwd=admin&Submit=Submit");
            export.IniWriteValue("P1", "INDEX", "1");
            export.IniWriteValue("P1", "CGI", "config.cgi?port=1&baud=9600");
            export.IniWriteValue("NET0", "INDEX", "2");
            export.IniWriteValue("NET0", "CGI", "network.cgi?ip=127.0.0.11");
            // CGINUM is written after the three numbered sections and reads back as 3, matching
            // Login, P1 and NET0 indexed 0 to 2.
            export.IniWriteValue("DEVICEINFORMATION", "CGINUM", "3");
            Assert.True(AESFileClass.EncryptFile(plain, cfg));
            File.Delete(plain);
            // Reading the encrypted bytes as text and not finding the device name shows that the
            // keys are not stored as written.
            Assert.DoesNotContain("tGW-718", File.ReadAllText(cfg));

            // Decrypted and read as ImportButton_OnClick does.
            string imported = Path.Combine(folder, "imported");
            Assert.True(AESFileClass.DecryptFile(cfg, imported));
            var import = new IniFile(imported);
            Assert.Equal("tGW-718", import.IniReadValue("DEVICEINFORMATION", "NAME"));
            Assert.Equal("B1.6.2", import.IniReadValue("DEVICEINFORMATION", "FWVER"));
            Assert.Equal("3", import.IniReadValue("DEVICEINFORMATION", "CGINUM"));
            Assert.Equal("login.cgi?webpwd=admin&Submit=Submit", import.IniReadValue("Login", "CGI"));
            Assert.Equal("1", import.IniReadValue("P1", "INDEX"));
            Assert.Equal("config.cgi?port=1&baud=9600", import.IniReadValue("P1", "CGI"));
            Assert.Equal("network.cgi?ip=127.0.0.11", import.IniReadValue("NET0", "CGI"));
        }

        [Fact]
        public void FilesThatEncryptFileDidNotWriteAreRefused()
        {
            string plain = Path.Combine(folder, "plain.cfg");
            string output = Path.Combine(folder, "out");
            File.WriteAllText(plain, "[DEVICEINFORMATION]\nNAME=tGW-718\n");
            // The plain INI text is not EncryptFile output, so decryption must fail.
            Assert.False(AESFileClass.DecryptFile(plain, output));
            Assert.False(File.Exists(output));

            // A file that EncryptFile wrote, with one byte changed.
            string cfg = Path.Combine(folder, "dev.cfg");
            Assert.True(AESFileClass.EncryptFile(plain, cfg));
            byte[] bytes = File.ReadAllBytes(cfg);
            // Flipping the lowest bit of the middle byte, such as byte 40 of an 80-byte file, must
            // make decryption fail rather than produce altered settings.
            bytes[bytes.Length / 2] ^= 1;
            File.WriteAllBytes(cfg, bytes);
            Assert.False(AESFileClass.DecryptFile(cfg, output));
            // A refused decryption must also leave no partial output file behind.
            Assert.False(File.Exists(output));

            Assert.False(AESFileClass.DecryptFile(Path.Combine(folder, "missing.cfg"), output));
            Assert.False(AESFileClass.EncryptFile(Path.Combine(folder, "missing"), cfg + "2"));
            // Encrypting a missing input fails too and creates no file under the new name.
            Assert.False(File.Exists(cfg + "2"));
        }

        [Fact]
        public void MissingSectionOrKeyReadsEmptyAndAKeyWrittenAgainIsReplaced()
        {
            var ini = new IniFile(Path.Combine(folder, "settings"));
            // The file doesn't exist yet here, and the read still gives an empty string, not null
            // or an exception.
            Assert.Equal("", ini.IniReadValue("DEVICEINFORMATION", "NAME"));
            ini.IniWriteValue("DEVICEINFORMATION", "NAME", "tET-PD6");
            ini.IniWriteValue("NET0", "INDEX", "5");
            ini.IniWriteValue("DEVICEINFORMATION", "NAME", "tET-PD6 renamed");
            Assert.Equal("tET-PD6 renamed", ini.IniReadValue("DEVICEINFORMATION", "NAME"));
            Assert.Equal("5", ini.IniReadValue("NET0", "INDEX"));
            Assert.Equal("", ini.IniReadValue("DEVICEINFORMATION", "PORTNUM"));
            Assert.Equal("", ini.IniReadValue("P1", "INDEX"));
            // Exactly one NAME= line shows that the second write replaced the value in place
            // instead of adding a duplicate key.
            Assert.Single(File.ReadAllLines(Path.Combine(folder, "settings")), l => l.StartsWith("NAME="));
        }
    }
}
