using System;
using System.IO;
using System.Runtime.CompilerServices;
using Microsoft.Win32;

namespace RalleNix.PortablePS
{
    class PortPS
    {
        /// <summary>
        /// Registers an engine rooted at appdir under HKLM. The caller enables all-changes-virtual
        /// before calling this.
        /// </summary>
        public static void setupRegistry(string appdir, PreparedPowerShellVersion psversion)
        {
            RegistryKey PowerShellRoot = Registry.LocalMachine.CreateSubKey("Software\\Microsoft\\PowerShell");
            RegistryKey PowerShellOne = Registry.LocalMachine.CreateSubKey("Software\\Microsoft\\PowerShell\\1");
            using (RegistryKey PowerShellOne_1033 = Registry.LocalMachine.CreateSubKey("Software\\Microsoft\\PowerShell\\1\\1033"))
            {
                PowerShellOne_1033.SetValue(@"Install", 1, RegistryValueKind.DWord);
            }
            using (RegistryKey PowerShellEngine = Registry.LocalMachine.CreateSubKey("Software\\Microsoft\\PowerShell\\1\\PowerShellEngine"))
            {
                PowerShellEngine.SetValue(@"ApplicationBase", appdir, RegistryValueKind.String);
                PowerShellEngine.SetValue(@"ConsoleHostAssemblyName", @"Microsoft.PowerShell.ConsoleHost,Version=1.0.0.0,Culture=neutral,PublicKeyToken=31bf3856ad364e35,ProcessorArchitecture=msil", RegistryValueKind.String);
                // The path is quoted so that an appdir containing spaces stays one path.
                PowerShellEngine.SetValue(@"ConsoleHostModuleName", "\"" + appdir + "\\Microsoft.PowerShell.ConsoleHost.dll\"", RegistryValueKind.String);
                // Native2 reports "2.0" with compatible versions "1.0,2.0". Every other version
                // reports "1.0" and writes no PSCompatibleVersion.
                if (psversion == PreparedPowerShellVersion.Native2)
                {
                    PowerShellEngine.SetValue(@"PowerShellVersion", "2.0", RegistryValueKind.String);
                    PowerShellEngine.SetValue(@"PSCompatibleVersion", "1.0,2.0", RegistryValueKind.String);
                }
                else
                {
                    PowerShellEngine.SetValue(@"PowerShellVersion", "1.0", RegistryValueKind.String);
                }
                PowerShellEngine.SetValue(@"RunTimeVersion", "v2.0.50727", RegistryValueKind.String);
            }

            RegistryKey PowerShellSnapIns = Registry.LocalMachine.CreateSubKey("Software\\Microsoft\\PowerShell\\1\\PowerShellSnapIns");
            RegistryKey ShellIds = Registry.LocalMachine.CreateSubKey("Software\\Microsoft\\PowerShell\\1\\ShellIds");
            using (RegistryKey ShellIds_MicrosoftPowerShell = Registry.LocalMachine.CreateSubKey("Software\\Microsoft\\PowerShell\\1\\ShellIds\\Microsoft.PowerShell"))
            {
                ShellIds_MicrosoftPowerShell.SetValue("ExecutionPolicy", "Unrestricted", RegistryValueKind.String);
                // The path is built from the running process name plus ".exe", so renaming the
                // executable changes this value. It assumes the executable sits in appdir.
                ShellIds_MicrosoftPowerShell.SetValue("Path", appdir + "\\" + System.Diagnostics.Process.GetCurrentProcess().ProcessName + ".exe", RegistryValueKind.String);

            }
        }


    }
}
