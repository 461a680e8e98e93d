/*
 * Mirrors the names and parameter lists of many WinAPIWrapper methods, but every method here has
 * an empty body and returns void. A call therefore neither reaches WinAPINative nor produces a
 * result or a log entry. Code written against this class can invoke the same operations without
 * touching any device.
 */
using System;
using System.Collections.Generic;

namespace Elmevik.Automation.Test.Tool
{
    static class WinAPIWrapperForDisplay
    {
        /// <summary>
        /// Unlike the WinAPIWrapper version, nothing is written to tempFilePath, so a caller that
        /// reads that file afterwards finds whatever it held before.
        /// </summary>
        internal static void TestInterOpGetStringWithFile(string interfacePath, string tempFilePath)
        {
        }

        /// <summary>
        /// List the print interface path
        /// </summary>
        internal static void ListUSBPrintInterfacePath()
        {
        }

        /// <summary>
        /// bulk send string
        /// </summary>
        /// <param name="interfacePath"></param>
        /// <param name="data"></param>
        internal static void BulkSendString(string interfacePath, string data)
        {
        }

        internal static void BulkSendString2(string interfacePath, string data1, string data2)
        {
        }

        internal static void BulkSendString3(string interfacePath, IntPtr stringData, int stringDataSize, IntPtr intData, IntPtr byteData, int byteDataSize)
        {
        }


        /// <summary>
        /// bulk get string
        /// </summary>
        /// <param name="interfacePath"></param>
        internal static void BulkGetString(string interfacePath)
        {
        }

        /// <summary>
        /// No reply text is returned, so there is no counterpart to the error-message string that
        /// WinAPIWrapper.BulkSendStringAndGet gives on a failed send.
        /// </summary>
        internal static void BulkSendStringAndGet(string interfacePath, string data)
        {
        }

        internal static void BulkSendString2AndGet(string interfacePath, string data1, string data2)
        {
        }

        internal static void BulkSendJsonString(string interfacePath, string data)
        {
        }


        internal static void BulkSendStringA(string interfacePath, string data, int dataSize, int timeout)
        {
        }


        internal static void BulkSendString2A(string interfacePath, string data1, int sizeData1, string data2, int sizeData2, int timeout)
        {
        }

        #region USB Print Driver
        /// <summary>
        /// Takes only a driver name and a status, with no job id, unlike ATTUSBSetJobStatus in
        /// WinAPIWrapper.
        /// </summary>
        internal static void ATTUSBSetJobStatus(string driverName, string status)
        {
        }
        /// <summary>
        /// now the driverName = ATT
        /// </summary>
        /// <param name="driverName"></param>
        internal static void GetATTUSBPrinterName(string driverName)
        {
        }
        /// <summary>
        /// driverName = ATT
        /// </summary>
        /// <param name="driverName"></param>
        internal static void GetATTUSBPrinterNames(string driverName)
        {
        }

        /// <summary>
        /// driverName = ATT
        /// </summary>
        /// <param name="driverName"></param>
        internal static void ATTUSBShowPrinterStatus(string driverName)
        {
        }

        /// <summary>
        /// driverName = ATT
        /// </summary>
        /// <param name="driverName"></param>
        internal static void ATTUSBGetPrinterStatus(string driverName)
        {
        }

        /// <summary>
        /// Like the rest of this region, the driver name and status are accepted and ignored.
        /// </summary>
        internal static void ATTUSBSetPrinterStatus(string driverName, string status)
        {
        }
        #endregion

    }
}
