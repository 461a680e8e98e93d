using System;
using System.Threading;
using Microsoft.Win32.SafeHandles;

namespace Elmevik.Automation.Test.Tool
{
	/// <summary>
	/// P/Invoke declarations and Win32 constants for finding USB printer interfaces with SetupAPI
	/// and talking to them through CreateFile, overlapped reads and writes, and DeviceIoControl.
	/// The constants are plain static fields initialized in text order, so the IOCTL codes must
	/// stay below the values they are built from; moved above them, they would be computed from
	/// zeros. The shifted parts of an IOCTL don't overlap, so adding them equals OR-ing them: 0x22
	/// &lt;&lt; 16 = 0x220000, plus 13 &lt;&lt; 2 = 0x34, gives 0x220034.
	/// </summary>
	internal static class NativeFunctions
	{
		///<summary>
		/// Retrieves a Device Information Set that provides device information on all installed devices or on only those devices that are present and/or are in a particular device setup class.
		///</summary>
		///<param name="classGuid">A pointer to the GUID for the device setup class or device interface class.</param>
		///<param name="enumerator">A pointer to a NULL-terminated string that specifies:
		///An identifier (ID) associated with a local plug and play (PnP) enumerator.
		///An identifier (ID) associated with that enumerator.</param>
		///<param name="hwndParent">An optional handle of a top-level window to use for any user interface that is related to non-device-specific actions (such as a progress dialog that is displayed during the creation of a device information set, or a wizard that selects a device model from a list of available models).</param>
		///<param name="flags">A variable of type DWORD that specifies control options that filter the device information elements that are added to the device information set.</param>
		///<returns>If the operation succeeds, SetupDiGetClassDevs returns a handle to a device information set that contains requested device information elements. If the operation fails, the function returns the value INVALID_HANDLE_VALUE.</returns>
		[System.Runtime.InteropServices.DllImport("setupapi.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
		internal static extern IntPtr SetupDiGetClassDevs(ref Guid classGuid, IntPtr enumerator, IntPtr hwndParent, int flags);
		
		
		///<summary>
		/// Deletes a device information set and frees all associated memory.
		///</summary>
		///<param name="deviceInfoSet">A handle to the device information set to delete.</param>
		///<returns>Returns TRUE if the function is successful. Otherwise, it returns FALSE.</returns>
		[System.Runtime.InteropServices.DllImport("setupapi.dll", SetLastError = true)]
		internal static extern bool SetupDiDestroyDeviceInfoList(IntPtr deviceInfoSet);
		
		
		///<summary>
		/// Enumerates the device interfaces that are contained in a device information set.
		///</summary>
		///<param name="deviceInfoSet">A handle to the device information set that contains the device interfaces.</param>
		///<param name="deviceInfoData">A pointer to an SP_DEVINFO_DATA structure that specifies a device information element in deviceInfoSet.</param>
		///<param name="interfaceClassGuid">A GUID that specifies the device interface class for the requested interface.</param>
		///<param name="memberIndex">A zero-based index into the list of interfaces in the device information set. The caller should call this function first with MemberIndex set to zero to obtain the first interface. Then, repeatedly increment MemberIndex and retrieve an interface until this function fails and GetLastError returns ERROR_NO_MORE_ITEMS.</param>
		///<param name="deviceInterfaceData">A pointer to a caller-allocated buffer that contains, on successful return, a completed SP_DEVICE_INTERFACE_DATA structure that identifies an interface that met the search parameters.</param>
		///<returns>Returns TRUE if the function is successful. Otherwise, the function returns FALSE if an incorrect interface index is specified, (GetLastError returns ERROR_NO_MORE_ITEMS), or if some other error occurs. If the data is truncated because of a buffer that is too small, GetLastError returns ERROR_INSUFFICIENT_BUFFER.</returns>
		[System.Runtime.InteropServices.DllImport("setupapi.dll", SetLastError = true)]
		internal static extern bool SetupDiEnumDeviceInterfaces(IntPtr deviceInfoSet, IntPtr deviceInfoData, ref Guid interfaceClassGuid, int memberIndex, ref SP_DEVICE_INTERFACE_DATA deviceInterfaceData);
		
		///<summary>
		/// Returns details about a device interface.
		///</summary>
		///<param name="deviceInfoSet">A handle to the device information set that contains the interface.</param>
		///<param name="DeviceInterfaceData">An SP_DEVICE_INTERFACE_DATA structure that specifies the device interface in DeviceInfoSet for which to retrieve details. A pointer to an SP_DEVICE_INTERFACE_DATA structure can be returned in one of three ways: Call SetupDiCreateDeviceInterface to create a new device interface within an existing device information set. The created device interface data instance is returned to the caller. Call SetupDiEnumDeviceInterfaces to retrieve an enumerated device interface of a specified class within a given device information set. Call SetupDiGetDeviceInterfaceAlias to create a new device interface that is an alias to an existing interface.</param>
		///<param name="DeviceInterfaceDetailData">A pointer to an SP_DEVICE_INTERFACE_DETAIL_DATA structure that receives information about the specified interface. This parameter is optional and can be NULL. This parameter must be NULL if DeviceInterfaceDetailSize is zero. If this parameter is specified, the caller must set DeviceInterfaceDetailData.cbSize to sizeof(SP_DEVICE_INTERFACE_DETAIL_DATA) before calling this function. The cbSize member always contains the size of the fixed part of the data structure, not a size reflecting the variable-length string at the end.</param>
		///<param name="DeviceInterfaceDetailDataSize">The size of the DeviceInterfaceDetailData buffer. The caller must set this parameter to zero if DeviceInterfaceDetailData is NULL.</param>
		///<param name="RequiredSize">A pointer to a variable of type DWORD that receives the required size of the DeviceInterfaceDetailData buffer. This parameter is optional and can be NULL.</param>
		///<param name="DeviceInfoData">A pointer to a buffer that receives information about the device that supports the requested interface. This parameter is optional and can be NULL. If specified, the caller must set DeviceInfoData.cbSize to sizeof(SP_DEVINFO_DATA) before calling this function.</param>
		///<returns>Returns TRUE if the function completed without error. If the function completed with an error, FALSE is returned and the error code for the failure can be retrieved by calling GetLastError.</returns>
		[System.Runtime.InteropServices.DllImport("setupapi.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
		internal static extern bool SetupDiGetDeviceInterfaceDetail(IntPtr deviceInfoSet, ref SP_DEVICE_INTERFACE_DATA DeviceInterfaceData, IntPtr DeviceInterfaceDetailData, int DeviceInterfaceDetailDataSize, ref int RequiredSize, IntPtr DeviceInfoData);

		/// <summary>
		/// Opens the printer interface path. On failure the SafeFileHandle comes back with
		/// IsInvalid set, and SetLastError makes the reason available from
		/// Marshal.GetLastWin32Error. The handle is closed when the SafeFileHandle is disposed or
		/// finalized. ReadFileEx and WriteFileEx need it opened with FILE_FLAG_OVERLAPPED.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("kernel32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
		internal static extern SafeFileHandle CreateFile(string lpFileName, uint dwDesiredAccess, int dwShareMode, IntPtr lpSecurityAttributes, int dwCreationDisposition, uint dwFlagsAndAttributes, IntPtr hTemplateFile);

		// FILE_DEVICE_UNKNOWN (0x22)-> 00000000|00100010
		internal static uint FILE_DEVICE_UNKNOWN = 0x00000022;

		// METHOD_BUFFERED (0x0)
		internal static uint METHOD_BUFFERED = 0x0;

		// METHOD_IN_DIRECT (0x1)
		internal static uint METHOD_IN_DIRECT = 0x1;

		// METHOD_OUT_DIRECT (0x2)
		internal static uint METHOD_OUT_DIRECT = 0x2;

		// METHOD_NEITHER (0x3)
		internal static uint METHOD_NEITHER = 0x3;

		// FILE_ANY_ACCESS (0x0)
		internal static uint FILE_ANY_ACCESS = 0x0;

		// FILE_READ_ACCESS (0x1)
		internal static uint FILE_READ_ACCESS = 0x1;

		// FILE_WRITE_ACCESS (0x2)
		internal static uint FILE_WRITE_ACCESS = 0x2;

		#region IOCTL_USBPRINT_GET_1284_ID
		// IOCTL_USBPRINT_GET_1284_ID_INDEX (13)
		internal static uint IOCTL_USBPRINT_GET_1284_ID_INDEX = 0x0D;

		// IOCTL_USBPRINT_GET_1284_ID
		// FILE_DEVICE_UNKNOWN * 2^16 + FILE_ANY_ACCESS * 2^14 + IOCTL_USBPRINT_GET_1284_ID_INDEX * 2^2 + METHOD_BUFFERED
		// equals 0x220034
		internal static uint IOCTL_USBPRINT_GET_1284_ID = unchecked((FILE_DEVICE_UNKNOWN << 16) + (FILE_ANY_ACCESS << 14) + (IOCTL_USBPRINT_GET_1284_ID_INDEX << 2) + METHOD_BUFFERED);
		#endregion

		#region IOCTL_USBPRINT_VENDOR_GET_COMMAND
		// IOCTL_USBPRINT_VENDOR_GET_COMMAND_INDEX (15)
		internal static uint IOCTL_USBPRINT_VENDOR_GET_COMMAND_INDEX = 0x0F;

		// IOCTL_USBPRINT_VENDOR_GET_COMMAND
		// FILE_DEVICE_UNKNOWN * 2^16 + FILE_ANY_ACCESS * 2^14 + IOCTL_USBPRINT_VENDOR_GET_COMMAND_INDEX * 2^2 + METHOD_BUFFERED
		// equals 0x22003C
		internal static uint IOCTL_USBPRINT_VENDOR_GET_COMMAND = unchecked((FILE_DEVICE_UNKNOWN << 16) + (FILE_ANY_ACCESS << 14) + (IOCTL_USBPRINT_VENDOR_GET_COMMAND_INDEX << 2) + METHOD_BUFFERED);
		#endregion

		#region CreateFile dwFlagsAndAttributes
		// FILE_ATTRIBUTE_NORMAL (0x80)
		internal static uint FILE_ATTRIBUTE_NORMAL = 0x80;

		// FILE_FLAG_OVERLAPPED (0x40000000)
		internal static uint FILE_FLAG_OVERLAPPED = 0x40000000;
		#endregion

		/// <summary>
		/// Starts an asynchronous write and returns at once. The completion routine runs only when
		/// this thread enters an alertable wait such as SleepEx. The marshaller pins the buffer and
		/// the overlapped structure only for the call itself, so they and the delegate have to stay
		/// alive and in place until the routine has run; a collected delegate can't be called back.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("kernel32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
		internal static extern bool WriteFileEx(SafeFileHandle hFile, byte[] lpBuffer, uint nNumberOfBytesToWrite, ref System.Threading.NativeOverlapped lpOverlapped, WriteFileCompletionDelegate lpCompletionRoutine);

		//The fifth argument in our call to WriteFileEx expects us to pass a routine which gets called when the write operation completes.
		internal delegate void WriteFileCompletionDelegate(uint dwErrorCode, uint dwNumberOfBytesTransfered, ref NativeOverlapped lpOverlapped);

		/// <summary>
		/// Same rules as WriteFileEx. dwNumberOfBytesTransfered in the completion routine tells how
		/// many bytes of lpBuffer were filled, and a nonzero dwErrorCode means the read failed.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("kernel32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
		internal static extern bool ReadFileEx(SafeFileHandle hFile, byte[] lpBuffer, uint nNumberOfBytesToRead, ref System.Threading.NativeOverlapped lpOverlapped, ReadFileCompletionDelegate lpCompletionRoutine);

		//The fifth argument in our call to ReadFileEx expects us to pass a routine which gets called when the read operation completes.
		internal delegate void ReadFileCompletionDelegate(uint dwErrorCode, uint dwNumberOfBytesTransfered, ref NativeOverlapped lpOverlapped);

		//BOOL WINAPI DeviceIoControl(
		//  _In_         HANDLE hDevice,            // handle to device
		//  _In_         DWORD dwIoControlCode,     // operation to perform
		//  _In_opt_     LPVOID lpInBuffer,         // input data buffer
		//  _In_         DWORD nInBufferSize,       // size of input data buffer
		//  _Out_opt_    LPVOID lpOutBuffer,        // output data buffer
		//  _In_         DWORD nOutBufferSize,      // size of output data buffer
		//  _Out_opt_    LPDWORD lpBytesReturned,   // byte count
		//  _Inout_opt_  LPOVERLAPPED lpOverlapped  // overlapped information
		//);
		//When using DeviceIOControl, lpOverlapped is ignored if the associated hDevice is not opened with the overlapped I/O flag.
		[System.Runtime.InteropServices.DllImport("kernel32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
		internal static extern bool DeviceIoControl(SafeFileHandle hDevice, uint dwIoControlCode, IntPtr lpInBuffer, uint nInBufferSize, IntPtr lpOutBuffer, uint nOutBufferSize, ref uint lpBytesReturned, IntPtr lpOverlapped);

		///<summary> Win32 value returned for an invalid handle. </summary>
		internal static int INVALID_HANDLE_VALUE = -1;

		//GUID_DEVINTERFACE_USBPRINT from usbprint.h
		internal static Guid USBPrinterGUID = new Guid("28d78fad-5a12-11d1-ae5b-0000f803a8c2");

		internal static int ElmevikUSBInterfaceNumber = 4;

		//SetupDiGetClassDevs returns an HDEVINFO which is used as input to other functions

		//Returned by SetupDiEnumDeviceInterfaces when no more interfaces are left
		internal static int ERROR_NO_MORE_ITEMS = 259;

		//SetupDiGetClassDevs flag: only devices that are currently present
		internal static int DIGCF_PRESENT = (0X00000002);

		//SetupDiGetClassDevs flag: devices that expose the given interface class
		internal static int DIGCF_DEVICEINTERFACE = (0X00000010);

		//struct which is used throughout the SetupDiAPI
		internal struct SP_DEVICE_INTERFACE_DATA
		{
			///<summary> The size of the SP_DEVICE_INTERFACE_DATA structure in bytes. </summary>
			internal int cbSize;
			// InterfaceClassGuid value for the device interface.
			internal Guid InterfaceClassGuid;
			// Flags value for this interface
			internal int Flags;
			// Reserved.
			internal IntPtr Reserved;
		};

		// win32 constant used with createFile call
		internal static int FILE_SHARE_READ = 0x00000001;

		// win32 constant used with createFile call
		internal static int FILE_SHARE_WRITE = 0x00000002;

		// win32 constant used with createFile call
		internal static uint GENERIC_READ = (0x80000000);

		// win32 constant used with createFile call
		internal static uint GENERIC_WRITE = (0x40000000);

		// win32 constant used with createFile call
		internal static int OPEN_EXISTING = 3;
	}
}
