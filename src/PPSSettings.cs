using System.IO;
using System.Xml.Serialization;

namespace RalleNix.PortablePS
{
    public enum PreparedPowerShellVersion { Native1, Native2 };

    public class PortablePowerShellSettings
    {
        public PreparedPowerShellVersion PowerShellVersion;
    }

    public static class SettingsSerializer
    {
        public static PortablePowerShellSettings Deserialize(string path)
        {
            using (FileStream settingsfile = File.OpenRead(path))
            {
                // Throws InvalidOperationException on a wrong root or unknown version name; an
                // absent PowerShellVersion element leaves Native1.
                return (PortablePowerShellSettings)new XmlSerializer(typeof(PortablePowerShellSettings)).Deserialize(settingsfile);
            }
        }
    }
}
