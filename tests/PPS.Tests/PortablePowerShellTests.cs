using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;
using Xunit;

namespace RalleNix.PortablePS.Tests
{
    public class PortablePowerShellTests
    {
        /// <summary>
        /// The GUID keeps separate test processes from sharing one folder and registry.
        /// </summary>
        static readonly string TestDir = Path.Combine(Path.GetTempPath(), "pps-tests-" + Guid.NewGuid());
        /// <summary>
        /// AppDir must end with a path separator, because PPS.exe is appended to it directly.
        /// </summary>
        static readonly string AppDir = typeof(PortablePowerShellTests).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "AppDir").Value;

        static PortablePowerShellTests()
        {
            Directory.CreateDirectory(TestDir);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", TestDir); // the registry of these tests and of the PPS.exe they start
            Environment.SetEnvironmentVariable("MONO_IOMAP", "all");
        }

        static string RunPPS(string arguments)
        {
            var start = new ProcessStartInfo("mono", "\"" + AppDir + "PPS.exe\" " + arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardInput = true };
            using (Process pps = Process.Start(start))
            {
                // Closing stdin at once gives PowerShell end of input, so it never waits for typed
                // commands.
                pps.StandardInput.Close();
                // Read everything before WaitForExit, since waiting first can deadlock once the
                // pipe buffer fills.
                string output = pps.StandardOutput.ReadToEnd();
                pps.WaitForExit();
                return output;
            }
        }

        [Theory]
        [InlineData(PreparedPowerShellVersion.Native2, "2.0", "1.0,2.0", InstalledPowerShellVersion.PowerShell2)]
        [InlineData(PreparedPowerShellVersion.Native1, "1.0", null, InstalledPowerShellVersion.PowerShell1)]
        public void SettingsChooseTheEngineKeysWritten(PreparedPowerShellVersion version, string engineVersion, string compatibleVersions, InstalledPowerShellVersion installed)
        {
            string settingsPath = Path.Combine(TestDir, "PPSsettings.xml");
            File.WriteAllText(settingsPath, "<PortablePowerShellSettings><PowerShellVersion>" + version + "</PowerShellVersion></PortablePowerShellSettings>");
            // Clears keys left by the previous row; false makes a missing tree no error.
            Registry.LocalMachine.DeleteSubKeyTree("Software\\Microsoft\\PowerShell", false);
            Assert.Equal(InstalledPowerShellVersion.None, PSHelper.GetInstalledVersion());

            PortPS.setupRegistry(TestDir, SettingsSerializer.Deserialize(settingsPath).PowerShellVersion);

            using (RegistryKey engine = Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\PowerShell\\1\\PowerShellEngine"))
            {
                Assert.Equal(TestDir, engine.GetValue("ApplicationBase"));
                Assert.Equal(engineVersion, engine.GetValue("PowerShellVersion"));
                // Native1 writes no PSCompatibleVersion, so it reads as null.
                Assert.Equal(compatibleVersions, engine.GetValue("PSCompatibleVersion"));
            }
            Assert.Equal(installed, PSHelper.GetInstalledVersion());
        }

        [Fact]
        public void StartsPowerShellWithTheArguments()
        {
            string[] lines = RunPPS("-NoProfile -Command 2+3").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(new[] { "5", "About to Close Portable PowerShell" }, lines);
        }

        [Fact]
        public void XmlInputKeepsTheLaunchersLinesOffStdout()
        {
            string output = RunPPS("-NoProfile -inputFormat xml -outputFormat xml -Command 2+3");
            Assert.StartsWith("#< CLIXML", output);
            Assert.Contains("<I32 S=\"Output\">5</I32>", output);
            // With XML output, stdout must carry only CLIXML, so the launcher's closing line must
            // not appear.
            Assert.DoesNotContain("About to Close", output);
        }
    }
}
