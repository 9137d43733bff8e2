using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace BoxedAppSDK
{
    /// <summary>
    /// P/Invoke declarations for the BoxedAppSDK_* exports of port.dll.
    /// </summary>
    internal sealed class NativeMethods
    {

        /// <summary>
        /// Use this in a using block so the option is switched off even when the body throws.
        /// Dispose always turns it off rather than restoring the earlier state.
        /// </summary>
        public class AllChangesAreVirtual : IDisposable
        {
            public AllChangesAreVirtual()
            {
                NativeMethods.BoxedAppSDK_EnableOption(DEF_BOXEDAPPSDK_OPTION__ALL_CHANGES_ARE_VIRTUAL, true);
            }

            public void Dispose()
            {
                NativeMethods.BoxedAppSDK_EnableOption(DEF_BOXEDAPPSDK_OPTION__ALL_CHANGES_ARE_VIRTUAL, false);
            }
        }

        /// <summary>
        /// The underlying type is uint because GenericRead sets the top bit, which does not fit in
        /// int.
        /// </summary>
        [Flags]
        public enum EFileAccess : uint
        {
            //
            // Generic Section
            //

            GenericRead = 0x80000000,
            GenericWrite = 0x40000000,
            GenericExecute = 0x20000000,
            GenericAll = 0x10000000
        }

        /// <summary>
        /// These flags combine. None denies every later open that requests access.
        /// </summary>
        [Flags]
        public enum EFileShare : uint
        {
            None = 0x00000000,
            /// <summary>
            /// Enables subsequent open operations on an object to request read access. 
            /// Otherwise, other processes cannot open the object if they request read access. 
            /// If this flag is not specified, but the object has been opened for read access, the function fails.
            /// </summary>
            Read = 0x00000001,
            /// <summary>
            /// Enables subsequent open operations on an object to request write access. 
            /// Otherwise, other processes cannot open the object if they request write access. 
            /// If this flag is not specified, but the object has been opened for write access, the function fails.
            /// </summary>
            Write = 0x00000002,
            /// <summary>
            /// Enables subsequent open operations on an object to request delete access. 
            /// Otherwise, other processes cannot open the object if they request delete access.
            /// If this flag is not specified, but the object has been opened for delete access, the function fails.
            /// </summary>
            Delete = 0x00000004
        }

        /// <summary>
        /// Not a flags enum, so exactly one value is passed.
        /// </summary>
        public enum ECreationDisposition : uint
        {
            /// <summary>
            /// Creates a new file, only if it does not already exist. 
            /// If the specified file exists, the function fails and the last-error code is set to ERROR_FILE_EXISTS (80). 
            /// If the specified file does not exist and is a valid path to a writable location, a new file is created.
            /// </summary>
            New = 1,
            /// <summary>
            /// Creates a new file, always. 
            /// If the specified file exists and is writable, the function overwrites the file, the function succeeds, and last-error code is set to ERROR_ALREADY_EXISTS (183). 
            /// If the specified file does not exist and is a valid path, a new file is created, the function succeeds, and the last-error code is set to zero.
            /// </summary>
            CreateAlways = 2,
            /// <summary>
            /// Opens a file or device, only if it exists. 
            /// If the specified file or device does not exist, the function fails and the last-error code is set to ERROR_FILE_NOT_FOUND (2).
            /// </summary>
            OpenExisting = 3,
            /// <summary>
            /// Opens a file, always. 
            /// If the specified file exists, the function succeeds and the last-error code is set to ERROR_ALREADY_EXISTS (183). 
            /// If the specified file does not exist and is a valid path to a writable location, the function creates a file and the last-error code is set to zero.
            /// </summary>
            OpenAlways = 4,
            /// <summary>
            /// Opens a file and truncates it so that its size is zero bytes, only if it exists. 
            /// If the specified file does not exist, the function fails and the last-error code is set to ERROR_FILE_NOT_FOUND (2).
            /// </summary>
            TruncateExisting = 5
        }

        /// <summary>
        /// Attributes live in the low bits and open flags in the high bits of the same dword.
        /// Write_Through uses the top bit, which is why the type is uint.
        /// </summary>
        [Flags]
        public enum EFileAttributes : uint
        {
            Readonly = 0x00000001,
            Hidden = 0x00000002,
            System = 0x00000004,
            Directory = 0x00000010,
            Archive = 0x00000020,
            Device = 0x00000040,
            Normal = 0x00000080,
            Temporary = 0x00000100,
            SparseFile = 0x00000200,
            ReparsePoint = 0x00000400,
            Compressed = 0x00000800,
            Offline = 0x00001000,
            NotContentIndexed = 0x00002000,
            Encrypted = 0x00004000,
            Write_Through = 0x80000000,
            Overlapped = 0x40000000,
            NoBuffering = 0x20000000,
            RandomAccess = 0x10000000,
            SequentialScan = 0x08000000,
            DeleteOnClose = 0x04000000,
            BackupSemantics = 0x02000000,
            PosixSemantics = 0x01000000,
            OpenReparsePoint = 0x00200000,
            OpenNoRecall = 0x00100000,
            FirstPipeInstance = 0x00080000
        }

        /// <summary>
        /// By Win32 convention, nLength must hold the size of this structure.
        /// </summary>
        public struct SECURITY_ATTRIBUTES
        {
            public int nLength;
            public IntPtr lpSecurityDescriptor;
            public int bInheritHandle;
        }

        /// <summary>
        /// WOW64_Res is the mask of both view bits (0x0200 | 0x0100). Read and Execute share one
        /// value.
        /// </summary>
        [Flags]
        public enum RegSAM
        {
            QueryValue = 0x0001,
            SetValue = 0x0002,
            CreateSubKey = 0x0004,
            EnumerateSubKeys = 0x0008,
            Notify = 0x0010,
            CreateLink = 0x0020,
            WOW64_32Key = 0x0200,
            WOW64_64Key = 0x0100,
            WOW64_Res = 0x0300,
            Read = 0x00020019,
            Write = 0x00020006,
            Execute = 0x00020019,
            AllAccess = 0x000f003f
        }

        /// <summary>
        /// NonVolatile is zero, so it is the default and cannot be detected with HasFlag, which is
        /// always true for zero.
        /// </summary>
        [Flags]
        public enum RegOption
        {
            NonVolatile = 0x0000,
            Volatile = 0x0001,
            CreateLink = 0x0002,
            BackupRestore = 0x0004,
            OpenLink = 0x0008,
        }

        public enum RegResult
        {
            CreatedNewKey = 0x00000001,
            OpenedExistingKey = 0x00000002
        }

        /// <summary>
        /// Option indices for EnableOption and IsOptionEnabled. Index 1 is the one toggled by
        /// AllChangesAreVirtual.
        /// </summary>
        public const uint DEF_BOXEDAPPSDK_OPTION__ALL_CHANGES_ARE_VIRTUAL = 1;
        public const uint DEF_BOXEDAPPSDK_OPTION__EMBED_BOXEDAPP_IN_CHILD_PROCESSES = 2;
        public const uint DEF_BOXEDAPPSDK_OPTION__ENABLE_VIRTUAL_FILE_SYSTEM = 3;
        public const uint DEF_BOXEDAPPSDK_OPTION__RECREATE_VIRTUAL_FILE_AS_VIRTUAL = 4;
        public const uint DEF_BOXEDAPPSDK_OPTION__ENABLE_VIRTUAL_REGISTRY = 5;
        public const uint DEF_BOXEDAPPSDK_OPTION__HIDE_VIRTUAL_FILES_FROM_FILE_DIALOG = 6;


        /// <summary>
        /// The bool return is marshalled as a 4-byte Win32 BOOL, the default for P/Invoke.
        /// </summary>
        [DllImport("port.dll")]
        internal static extern bool  BoxedAppSDK_Init ();


        [DllImport("port.dll")]
        internal static extern void  BoxedAppSDK_Exit();
       
        /// <summary>
        /// SetLastError lets Marshal.GetLastWin32Error report the cause after a failed call.
        /// CharSet.Auto marshals strings as Unicode on NT.
        /// </summary>
        [DllImport("port.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern IntPtr BoxedAppSDK_CreateVirtualFile(
        string lpFileName,

        EFileAccess dwDesiredAccess,

        EFileShare dwShareMode,

        IntPtr lpSecurityAttributes,

        ECreationDisposition dwCreationDisposition,

        EFileAttributes dwFlagsAndAttributes,

        IntPtr hTemplateFile);

        
        /// <summary>
        /// The W-suffixed export takes wide strings, which CharSet.Auto gives on NT.
        /// </summary>
        [DllImport("port.dll",
            CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern int BoxedAppSDK_ExecuteDotNetApplicationW(string lpPath, string lpArgs);

        [DllImport("port.dll",
            CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern int BoxedAppSDK_RegisterCOMLibraryInVirtualRegistry(string lpFileName);

        /// <summary>
        /// The context code is passed as a narrow ANSI string.
        /// </summary>
        [DllImport("port.dll",
            CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern void BoxedAppSDK_SetContext(
			[MarshalAs(UnmanagedType.LPStr)]
			string code
			);

        /// <summary>
        /// The flag is marshalled as a 4-byte Win32 BOOL.
        /// </summary>
        [DllImport("port.dll",
            SetLastError = true)]
        internal static extern void BoxedAppSDK_EnableOption(uint dwOptionIndex, [MarshalAs(UnmanagedType.Bool)]bool bEnable );

        [DllImport("port.dll",
            SetLastError = true)]
        internal static extern bool BoxedAppSDK_IsOptionEnabled(uint dwOptionIndex);

        [DllImport("port.dll",
            CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern IntPtr BoxedAppSDK_CreateVirtualFileBasedOnIStream(
			string lpFileName,

			EFileAccess dwDesiredAccess,

			EFileShare dwShareMode,

			IntPtr lpSecurityAttributes,

			ECreationDisposition dwCreationDisposition,

			EFileAttributes dwFlagsAndAttributes,

			IntPtr hTemplateFile,
			IStream Stream);

        /// <summary>
        /// lpSubKey is forced to wide strings, while lpClass follows CharSet.Auto. The int return
        /// is the status code.
        /// </summary>
        [DllImport("port.dll",
            CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern int BoxedAppSDK_CreateVirtualRegKey(
			int hKey,
            [MarshalAs(UnmanagedType.LPWStr)]
			string lpSubKey,
			int Reserved,
			string lpClass,
			RegOption dwOptions,
			RegSAM samDesired,
			SECURITY_ATTRIBUTES lpSecurityAttributes,
			out int phkResult,
			out RegResult lpdwDisposition
			);

        /// <summary>
        /// Runs before the first member of this class is used, so Init is called before any other
        /// entry point declared here.
        /// </summary>
        static NativeMethods()
        {
			BoxedAppSDK_Init();
        }
    }
}
