using Microsoft.Win32;

namespace RalleNix.PortablePS
{
    public enum InstalledPowerShellVersion { None, PowerShell1, PowerShell2 };

    public static class PSHelper
    {
        public static InstalledPowerShellVersion GetInstalledVersion()
        {
            using (RegistryKey PowerShellEngine = Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\PowerShell\\1\\PowerShellEngine"))
            {
                // A missing key or missing value both mean None.
                object version = PowerShellEngine == null ? null : PowerShellEngine.GetValue("PowerShellVersion");
                if (version == null) return InstalledPowerShellVersion.None;
                // Only the exact string "2.0" gives PowerShell2; other strings give PowerShell1,
                // and a non-string value makes the cast throw.
                return (string)version == "2.0" ? InstalledPowerShellVersion.PowerShell2 : InstalledPowerShellVersion.PowerShell1;
            }
        }
    }
}
