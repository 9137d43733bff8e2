// Stand-in for Windows PowerShell's console host assembly, Microsoft.PowerShell.ConsoleHost (with the one
// System.Management.Automation type that its entry takes): Windows PowerShell 1.0/2.0 cannot run here.
// ConsoleShell.Start hands the session on to the served PowerShell, `pwsh` on PATH (NuGet's dotnet tool
// PowerShell 7.6.10): the arguments one for one, standard input, output and error inherited, its exit code returned.
using System.Diagnostics;
using System.Management.Automation.Runspaces;

namespace System.Management.Automation.Runspaces
{
    public class RunspaceConfiguration
    {
        public static RunspaceConfiguration Create() { return new RunspaceConfiguration(); }
    }
}

namespace Microsoft.PowerShell
{
    public static class ConsoleShell
    {
        /// <summary>
        /// Ignores configuration, banner and help text; the real host runs in-process.
        /// </summary>
        public static int Start(RunspaceConfiguration configuration, string bannerText, string helpText, string[] args)
        {
            string arguments = "";
            foreach (string arg in args) arguments += "'" + arg.Replace("'", "'\\''") + "' "; // Mono splits Arguments as a POSIX shell does
            using (Process pwsh = Process.Start(new ProcessStartInfo("pwsh", arguments) { UseShellExecute = false }))
            {
                pwsh.WaitForExit();
                return pwsh.ExitCode;
            }
        }
    }
}
