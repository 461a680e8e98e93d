/*
 * Declares the P/Invoke entry points the tool uses to call into three native libraries
 * (ATTNativeLib.dll, USBRestLib.dll, ATTKernelLib.dll) and Kernel32. The declarations hold no
 * state; each call goes straight to native code, and the attributes alone decide how strings,
 * buffers and pointers are marshalled. Calls through the same library name share one loaded
 * module, and every declaration except the WOW64 one sets SetLastError, so
 * Marshal.GetLastWin32Error is meaningful right after those calls.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace Elmevik.Automation.Test.Tool
{
    /// <summary>
    /// Internal static holder for the imports, so they are reachable only from this assembly.
    /// </summary>
    static class WinAPINative
    {
        /// <summary>
        /// The runtime binds each import on its first call, so a missing DLL or export only shows
        /// up then, as DllNotFoundException or EntryPointNotFoundException.
        /// </summary>
        [DllImport("ATTNativeLib.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern int TestInterOpWithNoParameter();

        [DllImport("ATTNativeLib.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern int TestInterOpWithIntParameter(int data);

        [DllImport("ATTNativeLib.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern int TestInterOpWithMultiIntParameter(int data1, int data2);

        /// <summary>
        /// With CharSet.Auto on Windows, a plain string parameter is marshalled as a UTF-16 wide
        /// string, unlike the LPStr-annotated parameters further down.
        /// </summary>
        [DllImport("ATTNativeLib.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern int TestInterOpWithStringParameter(string data);

        [DllImport("ATTNativeLib.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern int TestInterOpWithMultiStringParameter(string data1, string data2);

        /// <summary>
        /// A StringBuilder without [Out] is marshalled both in and out, so its current contents
        /// reach native code and whatever the native side writes comes back; its Capacity bounds
        /// how much can be written.
        /// </summary>
        [DllImport("ATTNativeLib.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern int TestInterOpWithStringBuilderParameter(StringBuilder data);

        /// <summary>
        /// CharSet.Ansi sends both paths as char* in the system ANSI code page, so characters
        /// outside that code page do not survive the conversion.
        /// </summary>
        [DllImport("ATTNativeLib.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern int TestInterOpGetStringWithFile(string interfacePath, string tempFilePath);

        /// <summary>
        /// Maps to the Win32 WOW64 redirection switch, which affects only the calling thread; the
        /// default bool marshalling treats the return as a 4-byte BOOL, and without SetLastError
        /// the last-error value is not captured.
        /// </summary>
        [DllImport("Kernel32.Dll", EntryPoint = "Wow64EnableWow64FsRedirection")]
        public static extern bool EnableWow64FSRedirection(bool enable);

        /// <summary>
        /// [Out] means only native writes are copied back, so the caller must size the
        /// StringBuilder's Capacity before the call; the native code sees a buffer of that size.
        /// </summary>
        [DllImport("USBRestLib.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern int ListUSBPrintInterfacePath([Out()]
                                                         StringBuilder data);

        [DllImport("USBRestLib.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern int ListUSBDeviceInterfacePath([Out()]
                                                         StringBuilder data);
        /// <summary>
        /// The LPStr attributes override CharSet.Auto for these parameters, so both strings go out
        /// as ANSI char* even though the declaration is Auto.
        /// </summary>
        [DllImport("ATTNativeLib.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern int BulkSendString([MarshalAs(UnmanagedType.LPStr)]
                                             string interfacePath,
                                             [MarshalAs(UnmanagedType.LPStr)]
                                             string data);
        [DllImport("ATTNativeLib.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern int BulkSendString2([MarshalAs(UnmanagedType.LPStr)]
                                             string interfacePath,
                                             [MarshalAs(UnmanagedType.LPStr)]
                                             string data1,
                                             [MarshalAs(UnmanagedType.LPStr)]
                                             string data2);
        /// <summary>
        /// The raw IntPtr parameters are passed through unchanged, so the caller owns that memory,
        /// for example through Marshal.AllocHGlobal or a pinned GCHandle, and must keep it valid
        /// until the call returns.
        /// </summary>
        [DllImport("ATTNativeLib.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern int BulkSendString3([MarshalAs(UnmanagedType.LPStr)]
                                             string interfacePath,
                                             IntPtr stringData,
                                             int stringDataSize,
                                             IntPtr intData,
                                             IntPtr byteData,
                                             int byteDataSize);
        /// <summary>
        /// The path goes out as ANSI and the result comes back through an [Out] buffer, so the
        /// StringBuilder's Capacity must be set large enough before calling.
        /// </summary>
        [DllImport("USBRestLib.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern int BulkGetString([MarshalAs(UnmanagedType.LPStr)]
                                                      string interfacePath,
                                                   [Out()]
                                                  StringBuilder data);
        /// <summary>
        /// The second parameter has no MarshalAs, but CharSet.Ansi gives it the same char*
        /// marshalling as the first.
        /// </summary>
        [DllImport("ATTNativeLib.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern int BulkGetStringWithFile([MarshalAs(UnmanagedType.LPStr)]
                                                      string interfacePath,
                                                         string tempFilePath);
        [DllImport("ATTNativeLib.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern int BulkSendJsonString([MarshalAs(UnmanagedType.LPStr)]
                                                      string interfacePath,
                                                   [MarshalAs(UnmanagedType.LPStr)]
                                             string data);
        /// <summary>
        /// Blocks the calling thread for the given number of milliseconds.
        /// </summary>
        [DllImport("Kernel32.dll", EntryPoint = "Sleep", SetLastError = true)]
        internal static extern void Win32Sleep(int millisecond);

        /// <summary>
        /// dataSize is passed separately from the string, so the caller keeps it consistent with
        /// the text; for "ABC" that would be 3, while the marshalled buffer also carries a
        /// terminating null.
        /// </summary>
        [DllImport("ATTNativeLib.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern int BulkSendStringA([MarshalAs(UnmanagedType.LPStr)]
                                             string interfacePath,
                                             [MarshalAs(UnmanagedType.LPStr)]
                                             string data,
                                             int dataSize,
                                             int timeout);

        [DllImport("ATTNativeLib.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern int BulkSendString2A([MarshalAs(UnmanagedType.LPStr)]
                                             string interfacePath,
                                             [MarshalAs(UnmanagedType.LPStr)]
                                             string data1,
                                             int sizeData1,
                                             [MarshalAs(UnmanagedType.LPStr)]
                                             string data2,
                                             int sizeData2,
                                             int timeout);
        /// <summary>
        /// Each pointer is paired with a length except where the signature shows none, and all
        /// three regions must stay allocated and unmoved for the whole call; freeing them
        /// afterwards is the caller's job.
        /// </summary>
        [DllImport("ATTNativeLib.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern int BulkSendByte([MarshalAs(UnmanagedType.LPStr)]
                                             string interfacePath,
                                             int packetSize,
                                             IntPtr stringData,
                                             int stringDataSize,
                                             IntPtr intData,
                                             int intDataSize,
                                             IntPtr byteData,
                                             int byteDataSize,
                                             int timeout);
        /// <summary>
        /// This is the only import from ATTKernelLib.dll, so a load failure here says nothing about
        /// the other two libraries.
        /// </summary>
        [DllImport("ATTKernelLib.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern int TestATTKernelLibInterOpWithNoParameter();

        /// <summary>
        /// Not marked [Out], so the builder's existing text is also sent in; its Capacity limits
        /// what can come back.
        /// </summary>
        [DllImport("ATTNativeLib.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern int DumpUSBDescriptors(StringBuilder data);
        [DllImport("ATTNativeLib.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern int DumpUSBInterfaces(StringBuilder data);

        /// <summary>
        /// A string return makes the marshaller read the returned pointer as an ANSI string and
        /// then free it with CoTaskMemFree, so the native side must allocate it in a way compatible
        /// with that.
        /// </summary>
        [DllImport("USBRestLib.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern string GetATTUSBPrinterName(string driverName);

        [DllImport("USBRestLib.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern string GetATTUSBPrinterNames(string driverName);

        [DllImport("USBRestLib.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern int ATTUSBShowPrinterStatus(string driverName);

        /// <summary>
        /// jobID goes as a 32-bit int and status as an ANSI char*, both in by value.
        /// </summary>
        [DllImport("USBRestLib.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern int ATTUSBSetJobStatus(string driverName, int jobID, string status);

        [DllImport("USBRestLib.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern int ATTUSBGetJobStatus(string driverName, int jobID);

        [DllImport("USBRestLib.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern int ATTUSBDeleteJob(string driverName, int jobID);

        [DllImport("USBRestLib.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern int ATTUSBGetCurrentJobID(string driverName);

        [DllImport("USBRestLib.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern int ATTUSBDeleteCurrentJob(string driverName);

        [DllImport("USBRestLib.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern int ATTUSBGetJobNumber(string driverName);

        [DllImport("USBRestLib.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern int ATTUSBEnumJobStatus(string driverName);

        [DllImport("USBRestLib.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern int ATTUSBGetPrinterStatus(string driverName);

        [DllImport("USBRestLib.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern int ATTUSBSetPrinterStatus(string driverName, string status);

        /// <summary>
        /// Same parameter layout as BulkSendString2A but bound to USBRestLib.dll, so choosing
        /// between the two decides which library serves the call.
        /// </summary>
        [DllImport("USBRestLib.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern int BulkSendTwoString([MarshalAs(UnmanagedType.LPStr)]
                                             string interfacePath,
                                             [MarshalAs(UnmanagedType.LPStr)]
                                             string data1,
                                             int sizeData1,
                                             [MarshalAs(UnmanagedType.LPStr)]
                                             string data2,
                                             int sizeData2,
                                             int timeout);
    }
}
