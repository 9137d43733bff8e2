using System.Management.Automation.Runspaces;
using Microsoft.PowerShell;

namespace RalleNix.PortablePS
{
    public class psengine
    {
        // what powershell.exe does once the registry is set: run the console host with the user's arguments
        public void startup(string[] args, WriteLineDelegate writeline)
        {
            // Each call gets a fresh default runspace configuration; banner and help text are
            // null.
            ConsoleShell.Start(RunspaceConfiguration.Create(), null, null, args);
        }
    }
}
