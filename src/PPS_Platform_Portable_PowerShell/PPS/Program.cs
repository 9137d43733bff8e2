using System;
using System.Diagnostics;
using System.Reflection;
using BoxedAppSDK;

namespace RalleNix.PortablePS
{
    /// <summary>
    /// Matches the signature of PortPSProgram.WriteLine, so the host's console writer can be handed
    /// as a delegate to the engine that is loaded by reflection.
    /// </summary>
    public delegate void WriteLineDelegate(string message, params object[] arg);

    class PortPSProgram
    {
        public enum initsteps { Started, ConfigLoaded, virtinited, allchangedvirtualON, GotInstalledVersion };
        public static bool debugmode = false;
        public static bool isxmloutput = false;

        /// <summary>
        /// The colour is switched and restored even when output is suppressed, so the console
        /// colour after the call is always the one before it.
        /// </summary>
        public static void WriteLine(ConsoleColor color, string message, params object[] arg) { ConsoleColor prev = Console.ForegroundColor; Console.ForegroundColor = color; WriteLine(message, arg); Console.ForegroundColor = prev; }
        /// <summary>
        /// When "-inputFormat xml" was given, nothing is printed, so host messages never mix into
        /// the output stream.
        /// </summary>
        public static void WriteLine(string message, params object[] arg) { if (!isxmloutput) Console.WriteLine(message, arg); }

        static void Main(string[] args)
        {
            Console.Title = String.Format("RalleNix Portable Powershell Public Beta G [ {0} ] - No Expiry", Assembly.GetExecutingAssembly().GetName().Version.ToString());
            WriteLineDelegate writelineDel = WriteLine;
            string argstring = "";
            foreach (string arg in args) argstring += arg + " "; //concatenate arg array into string
            // Args are joined with single spaces, so this matches only when the two tokens are
            // adjacent. For example, {"-InputFormat","XML"} gives "-InputFormat XML ", which
            // matches because case is ignored.
            if (argstring.IndexOf("-inputFormat xml", 0, StringComparison.OrdinalIgnoreCase) >= 0) isxmloutput = true; //are we getting xml output from powershell back
            initsteps step = initsteps.Started;
            string PP_Platform_Executable_location = string.Empty;
            Assembly exe = Assembly.GetAssembly(typeof(PortPSProgram));
            if (exe != null)
            {
                PP_Platform_Executable_location = exe.Location;
            }
            string appdir = System.IO.Path.GetDirectoryName(PP_Platform_Executable_location);
            PortablePowerShellSettings PP_Settings = SettingsSerializer.Deserialize(appdir + "\\PPSsettings.xml");
            Console.Title = Console.Title + " " + PP_Settings.PowerShellVersion.ToString() + (IntPtr.Size == 4 ? " 32 BIT" : " 64 BIT ");
            //virtualisation setup
            step = initsteps.ConfigLoaded;
            NativeMethods.BoxedAppSDK_SetContext("YOUR-BOXEDAPP-CONTEXT-KEY");
            NativeMethods.BoxedAppSDK_Init();
            step = initsteps.virtinited;
            // setupRegistry runs while this option is on. The option is switched off again before
            // the engine assembly is loaded.
            NativeMethods.BoxedAppSDK_EnableOption(NativeMethods.DEF_BOXEDAPPSDK_OPTION__ALL_CHANGES_ARE_VIRTUAL, true);
            step = initsteps.allchangedvirtualON;
            InstalledPowerShellVersion InstalledPS = PSHelper.GetInstalledVersion();
            step = initsteps.GotInstalledVersion;
            PortPS.setupRegistry(appdir, PP_Settings.PowerShellVersion);
            NativeMethods.BoxedAppSDK_EnableOption(NativeMethods.DEF_BOXEDAPPSDK_OPTION__ALL_CHANGES_ARE_VIRTUAL, false);
            // Only Native2 gets the bundled modules folder as its module path, and only for this
            // process.
            if (PP_Settings.PowerShellVersion == PreparedPowerShellVersion.Native2) { Environment.SetEnvironmentVariable("PSmodulepath", appdir + "\\modules\\;", EnvironmentVariableTarget.Process); }
            Assembly PPS_engine = Assembly.LoadFrom(appdir + "\\psengine.dll");
            if (debugmode) { foreach (Assembly X in AppDomain.CurrentDomain.GetAssemblies()) { WriteLine(ConsoleColor.Green, X.CodeBase); } }
            object instancePS = PPS_engine.CreateInstance("RalleNix.PortablePS.psengine");
            // The type name and the "startup" method are resolved by name at run time, so they
            // must match psengine.dll exactly. The original args and the writer delegate are
            // passed through.
            instancePS.GetType().GetMethod("startup").Invoke(instancePS, new object[] { args, writelineDel });
            WriteLine("About to Close Portable PowerShell");
            NativeMethods.BoxedAppSDK_Exit();
        }

    }
}
