/*
 * Gives the rest of the tool static entry points into USB, print-driver and interop routines of
 * WinAPINative, most of them passing arguments and return codes straight through. Methods that
 * return text allocate a StringBuilder buffer, let the native call fill it, and log a nonzero
 * return code through Logger instead of throwing. The send-and-get methods send first and read the
 * reply only on a zero result, through BulkGetString's in-memory buffer or BulkGetStringWithFile's
 * temp file; otherwise they return an error message string. The only state between calls is that
 * temp file and the buffer-size constant.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;

namespace Elmevik.Automation.Test.Tool
{
    /// <summary>
    /// wrapper Window API
    /// </summary>
    static class WinAPIWrapper
    {
        /// <summary>
        /// Scales buffer capacities: 40 × 100 = 4000 characters for each interface-path list and 40
        /// × 1024 = 40960 for each USB dump.
        /// </summary>
        private static int MaxMultiUSBDeviceSupport = 40;

        /// <summary>
        /// Passes the return code back unchanged, as do the other one-line wrappers in this class.
        /// </summary>
        internal static int TestInterOpWithNoParameter()
        {
            return WinAPINative.TestInterOpWithNoParameter();
        }

        /// <summary>
        /// Trims, then parses data as an int, and only a successful parse reaches the native call;
        /// otherwise -1 comes back. For example, " 42 " sends 42, while "4x" returns -1 without
        /// calling WinAPINative. data must not be null, since Trim is called on it.
        /// </summary>
        internal static int TestInterOpWithIntParameter(string data)
        {
            int parameterData;
            int retVal = -1;
            Logger.Instance.LogInfo("Parse parameter {0}", data);
            if (int.TryParse(data.Trim(), out parameterData))
            {
                retVal = WinAPINative.TestInterOpWithIntParameter(parameterData);
            }
            return retVal;
        }

        /// <summary>
        /// Test Interop Multi Int Parameter
        /// </summary>
        /// <param name="data1">parameter data 1</param>
        /// <param name="data2">parameter data 2</param>
        /// <returns></returns>
        internal static int TestInterOpWithMultiIntParameter(string data1, string data2)
        {
            int parameterData1;
            int parameterData2;
            int retVal = -1;
            Logger.Instance.LogInfo("Parse parameter {0}, {1}", data1, data2);
            // Both values must parse. Because && short-circuits, data2 is never parsed when data1
            // fails, and the -1 returned then cannot be told apart from a native -1.
            if (int.TryParse(data1.Trim(), out parameterData1) && int.TryParse(data2.Trim(), out parameterData2))
            {
                retVal = WinAPINative.TestInterOpWithMultiIntParameter(parameterData1, parameterData2);
            }
            return retVal;
        }

        internal static int TestInterOpWithStringParameter(string data)
        {
            return WinAPINative.TestInterOpWithStringParameter(data);
        }

        internal static int TestInterOpWithMultiStringParameter(string data1, string data2)
        {
            return WinAPINative.TestInterOpWithMultiStringParameter(data1, data2);
        }

        internal static string TestInterOpWithStringBuilderParameter(string data)
        {
            // The buffer starts with capacity 256 and holds the input text, so the native routine
            // sees the input and may overwrite it in place.
            StringBuilder sbData = new StringBuilder(256);
            sbData.Append(data);
            int retVal = WinAPINative.TestInterOpWithStringBuilderParameter(sbData);
            // The buffer's text after the call is returned whatever retVal is; a nonzero code is
            // only logged.
            data = sbData.ToString();

            if (retVal != 0)
            {
                Logger.Instance.LogInfo("TestInterOpWithStringBuilderParameter error {0}", retVal);
            }
            return data;
        }

        internal static int TestInterOpGetStringWithFile(string interfacePath, string tempFilePath)
        {
            return WinAPINative.TestInterOpGetStringWithFile(interfacePath, tempFilePath);
        }

        /// <summary>
        /// List the print interface path
        /// </summary>
        /// <returns></returns>
        internal static string ListUSBPrintInterfacePath()
        {
            // The native routine writes all print-interface paths into one buffer, each starting
            // with the \\? prefix. Splitting on that prefix removes it, so the loop adds it back
            // and puts a newline between entries.
            StringBuilder tmpSBData = new StringBuilder(MaxMultiUSBDeviceSupport * 100);
            int retVal = WinAPINative.ListUSBPrintInterfacePath(tmpSBData);
            string retData = tmpSBData.ToString();
            StringBuilder multiInterfacePath = new StringBuilder();

            // A failed print-path query is logged and leaves multiInterfacePath empty, but the
            // device-path query below still runs.
            if (retVal != 0)
            {
                Logger.Instance.LogInfo("ListUSBPrintInterfacePath error {0}", retVal);
            }
            else
            {
                //USBPRINT Service path
                string[] usbPrintPathArray = retData.Split(new string[] { @"\\?" }, StringSplitOptions.RemoveEmptyEntries);

                // Example: the buffer \\?A\\?B splits into A and B, which become \\?A, a newline,
                // then \\?B; the last entry gets no trailing newline.
                for (int i = 0; i < usbPrintPathArray.Length; i++)
                {
                    multiInterfacePath.Append(@"\\?");
                    multiInterfacePath.Append(usbPrintPathArray[i]);

                    if (i < usbPrintPathArray.Length - 1)
                    {
                        multiInterfacePath.Append(Environment.NewLine);
                    }
                }
            }


            // A new buffer of the same 4000-character capacity receives the device-interface
            // paths, which are split and re-prefixed the same way.
            tmpSBData = new StringBuilder(MaxMultiUSBDeviceSupport * 100);
            retVal = WinAPINative.ListUSBDeviceInterfacePath(tmpSBData);
            retData = tmpSBData.ToString();

            if (retVal != 0)
            {
                Logger.Instance.LogInfo("ListUSBDeviceInterfacePath error {0}", retVal);
            }
            else
            {
                //Driver's path
                string[] driverPathArray = retData.Split(new string[] { @"\\?" }, StringSplitOptions.RemoveEmptyEntries);

                // Separates the two groups, only when print paths came before them.
                if (driverPathArray.Length != 0 && multiInterfacePath.Length != 0)
                {
                    multiInterfacePath.Append(Environment.NewLine);
                }

                for (int j = 0; j < driverPathArray.Length; j++)
                {
                    multiInterfacePath.Append(@"\\?");
                    multiInterfacePath.Append(driverPathArray[j]);

                    if (j < driverPathArray.Length - 1)
                    {
                        multiInterfacePath.Append(Environment.NewLine);
                    }
                }
            }

            // Print paths come first, then device paths, one per line; the result is empty when
            // both queries fail or return empty text.
            return multiInterfacePath.ToString();
        }

        /// <summary>
        /// bulk send string
        /// </summary>
        /// <param name="interfacePath"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        internal static int BulkSendString(string interfacePath, string data)
        {
            return WinAPINative.BulkSendString(interfacePath, data);
        }

        internal static int BulkSendString2(string interfacePath, string data1, string data2)
        {
            return WinAPINative.BulkSendString2(interfacePath, data1, data2);
        }

        internal static int BulkSendString3(string interfacePath, IntPtr stringData, int stringDataSize, IntPtr intData, IntPtr byteData, int byteDataSize)
        {
            return WinAPINative.BulkSendString3(interfacePath, stringData, stringDataSize, intData, byteData, byteDataSize);
        }

        /// <summary>
        /// Sends data with its own length as the size and a timeout of 100, then reads the reply in
        /// memory through BulkGetString. data must not be null, since its Length is read.
        /// </summary>
        internal static string BulkSendStringAndGet(string interfacePath, string data)
        {
            // not use bulkSendString ,avoid pass the data with NULL, pass "A" instead
            int retVal = WinAPINative.BulkSendStringA(interfacePath, data, data.Length, 100);
            // On a nonzero send code the reply is never read, and the caller gets an error message
            // instead of reply text, so both outcomes arrive as one string.
            return retVal == 0 ? BulkGetString(interfacePath) : string.Format("Fail to send string data. Error: {0}", retVal);
        }

        internal static string BulkSendString2AndGet(string interfacePath, string data1, string data2)
        {
            string retData = string.Empty;

            // Sends two strings, each with its own length, and a timeout of 100. A successful send
            // reads the reply through BulkGetStringWithFile, not through the 1024-character buffer
            // of BulkGetString.
            int retVal = WinAPINative.BulkSendString2A(interfacePath, data1, data1.Length, data2, data2.Length, 100);
            if (retVal == 0)
            {
                retData = BulkGetStringWithFile(interfacePath);
            }
            else
            {
                retData = string.Format("Fail to send string data. Error: {0}", retVal);
            }

            return retData;
        }

        internal static string BulkSendTwoStringAndGet(string interfacePath, string data1, string data2)
        {
            string retData = string.Empty;
            // Uses BulkSendTwoString with a timeout of 1000, ten times the 100 used by the other
            // send-and-get methods, and reads the reply with BulkGetString.
            int retVal = WinAPINative.BulkSendTwoString(interfacePath, data1, data1.Length, data2, data2.Length, 1000);
            if (retVal == 0)
            {
                retData = BulkGetString(interfacePath);
            }
            else
            {
                retData = string.Format("Fail to send string data. Error: {0}", retVal);
            }

            return retData;
        }

        internal static string BulkSendString3AndGet(string interfacePath, IntPtr stringData, int stringDataSize, IntPtr intData, IntPtr byteData, int byteDataSize)
        {
            // Same pattern as BulkSendStringAndGet, with the caller's unmanaged pointers and sizes
            // handed to BulkSendString3 untouched.
            int retVal = WinAPINative.BulkSendString3(interfacePath, stringData, stringDataSize, intData, byteData, byteDataSize);
            return retVal == 0 ? BulkGetString(interfacePath) : string.Format("Fail to send string data. Error: {0}", retVal);
        }


        /// <summary>
        /// bulk get string
        /// </summary>
        /// <param name="interfacePath"></param>
        /// <returns></returns>
        internal static string BulkGetString(string interfacePath)
        {
            // The reply buffer starts at 1024 characters and is reused afterwards to build the
            // formatted output.
            StringBuilder tmpData = new StringBuilder(1024);
            int retVal = WinAPINative.BulkGetString(interfacePath, tmpData);
            string retData = tmpData.ToString();
            //parse xml string to make it readable
            try
            {
                if (!string.IsNullOrEmpty(retData) || retData == " ")
                {
                    //Parse XML data
                    int xmlStartIndex = retData.IndexOf('\n');
                    // Reformats a reply that is a header line followed by XML: the text after the
                    // first newline is parsed and indented, and the header stays on its own line.
                    // Example: "OK\n<a><b/></a>" gives index 2, so "OK" is kept and "<a><b/></a>"
                    // is rewritten in indented form. A newline at index 0, or no newline at all,
                    // leaves the reply as read.
                    if (xmlStartIndex > 0)
                    {
                        string xmlData = retData.Substring(xmlStartIndex + 1);
                        XDocument xDocument = XDocument.Parse(xmlData);
                        tmpData.Remove(0, tmpData.Length);
                        tmpData.AppendLine(retData.Substring(0, xmlStartIndex));
                        tmpData.Append(xDocument.ToString());
                        retData = tmpData.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                // If the text after the newline is not valid XML, Parse throws before retData is
                // reassigned, so the error is logged and the raw reply is returned.
                Logger.Instance.LogInfo("BulkGetString format xml error {0}", ex.Message);
            }

            // A nonzero native code is only logged; whatever text was read, possibly empty, is
            // still returned.
            if (retVal != 0)
            {
                Logger.Instance.LogInfo("BulkGetString error {0}", retVal);
            }

            // Clearing the shared buffer does not affect retData, which was already taken as a
            // separate string.
            tmpData.Remove(0, tmpData.Length);
            return retData;
        }

        /// <summary>
        /// used for print send job, log is too large
        /// </summary>
        /// <param name="interfacePath"></param>
        /// <returns></returns>
        internal static string BulkGetStringWithFile(string interfacePath)
        {
            // The reply is passed through temp_attFW.log in the directory of the executing
            // assembly instead of through a fixed-size buffer.
            string tempFile = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\temp_attFW.log";
            WinAPINative.BulkGetStringWithFile(interfacePath, tempFile);
            // File.ReadAllText throws FileNotFoundException when the file is absent.
            string returnData = File.ReadAllText(tempFile);
            // The file is emptied after reading, not deleted, so it stays in place for the next
            // call.
            File.WriteAllText(tempFile, string.Empty);

            return returnData;
        }

        internal static int BulkSendJsonString(string interfacePath, string data)
        {
            return WinAPINative.BulkSendJsonString(interfacePath, data);
        }


        internal static int BulkSendStringA(string interfacePath, string data, int dataSize, int timeout)
        {
            return WinAPINative.BulkSendStringA(interfacePath, data, dataSize, timeout);
        }


        internal static int BulkSendString2A(string interfacePath, string data1, int sizeData1, string data2, int sizeData2, int timeout)
        {
            return WinAPINative.BulkSendString2A(interfacePath, data1, sizeData1, data2, sizeData2, timeout);
        }

        /// <summary>
        /// Forwards string, int and byte payloads as unmanaged pointers with their sizes, plus a
        /// packet size and a timeout, all unchanged.
        /// </summary>
        internal static int BulkSendByte(string interfacePath, int packetSize, IntPtr stringData, int stringDataSize, IntPtr intData, int intDataSize, IntPtr byteData, int byteDataSize, int timeout)
        {
            return WinAPINative.BulkSendByte(interfacePath, packetSize, stringData, stringDataSize, intData, intDataSize, byteData, byteDataSize, timeout);
        }


        /// <summary>
        /// ATT DLL warpper
        /// </summary>
        internal static string DumpUSB()
        {
            // A 40960-character buffer receives the descriptor dump, and the return code is logged
            // on every call, including zero.
            StringBuilder sbData = new StringBuilder(MaxMultiUSBDeviceSupport * 1024);
            int retVal = WinAPINative.DumpUSBDescriptors(sbData);

            Logger.Instance.LogInfo("DumpUSB error {0}", retVal);
            if (retVal != 0)
            {
                // On failure the error line is appended after any text already written to the
                // buffer, so partial output is kept.
                sbData.AppendLine(@"Error in DumpUSB: " + retVal);
            }
            else
            {
                // On success with an empty buffer, NULL. is written, so the returned text is never
                // empty in any branch.
                if (sbData.Length == 0)
                {
                    sbData.AppendLine(@"NULL.");
                }
            }
            return sbData.ToString();
        }

        /// <summary>
        /// Uses the same buffer size and result rules as DumpUSB, but for interface data.
        /// </summary>
        internal static string DumpUSBInterfaces()
        {
            StringBuilder sbData = new StringBuilder(MaxMultiUSBDeviceSupport * 1024);
            int retVal = WinAPINative.DumpUSBInterfaces(sbData);

            Logger.Instance.LogInfo("DumpUSB error {0}", retVal);
            if (retVal != 0)
            {
                sbData.AppendLine(@"Error in DumpUSBInterfaces: " + retVal);
            }
            else
            {
                if (sbData.Length == 0)
                {
                    sbData.AppendLine(@"NULL.");
                }
            }
            return sbData.ToString();
        }
        #region USB PRINT Driver implements
        /// <summary>
        /// now the driverName = ATT
        /// </summary>
        /// <param name="driverName"></param>
        /// <returns></returns>
        internal static string GetATTUSBPrinterName(string driverName)
        {
            // The print-driver methods below forward the driver name and job arguments to
            // WinAPINative and return its result unchanged, without logging.
            return WinAPINative.GetATTUSBPrinterName(driverName);
        }
        /// <summary>
        /// driverName = ATT
        /// </summary>
        /// <param name="driverName"></param>
        /// <returns></returns>
        internal static string GetATTUSBPrinterNames(string driverName)
        {
            return WinAPINative.GetATTUSBPrinterNames(driverName);
        }

        /// <summary>
        /// driverName = ATT
        /// </summary>
        /// <param name="driverName"></param>
        /// <returns></returns>
        internal static int ATTUSBShowPrinterStatus(string driverName)
        {
            return WinAPINative.ATTUSBShowPrinterStatus(driverName);
        }

        /// <summary>
        /// set use only
        /// </summary>
        /// <param name="driverName"></param>
        /// <param name="jobID"></param>
        /// <param name="status"></param>
        /// <returns></returns>
        internal static int ATTUSBSetJobStatus(string driverName, int jobID, string status)
        {
            return WinAPINative.ATTUSBSetJobStatus(driverName,jobID, status);
        }

        /// <summary>
        /// get
        /// </summary>
        /// <param name="driverName"></param>
        /// <param name="jobID"></param>
        /// <returns></returns>
        internal static int ATTUSBGetJobStatus(string driverName, int jobID)
        {
            return WinAPINative.ATTUSBGetJobStatus(driverName, jobID);
        }

        /// <summary>
        /// If you delete the job which is in print queue, may case the driver crash
        /// so before delete the special job, please ensure the job status is not running.
        /// The API could not make sure weather the job will crash, you need make sure it, GO ON！
        /// </summary>
        /// <param name="driverName"></param>
        /// <param name="jobID"></param>
        /// <returns></returns>
        internal static int ATTUSBDeleteJob(string driverName, int jobID)
        {
            return WinAPINative.ATTUSBDeleteJob(driverName, jobID);
        }

        /// <summary>
        /// get current job ID 
        /// </summary>
        /// <param name="driverName"></param>
        /// <returns></returns>
        internal static int ATTUSBGetCurrentJobID(string driverName)
        {
            return WinAPINative.ATTUSBGetCurrentJobID(driverName);
        }

        /// <summary>
        /// delete current job
        /// </summary>
        /// <param name="driverName"></param>
        /// <returns></returns>
        internal static int ATTUSBDeleteCurrentJob(string driverName)
        {
            return WinAPINative.ATTUSBDeleteCurrentJob(driverName);
        }

        /// <summary>
        /// get spoolered job number
        /// </summary>
        /// <param name="driverName"></param>
        /// <returns></returns>
        internal static int ATTUSBGetJobNumber(string driverName)
        {
            return WinAPINative.ATTUSBGetJobNumber(driverName);
        }

        /// <summary>
        /// check all job status!
        /// </summary>
        /// <param name="driverName"></param>
        /// <returns></returns>
        internal static int ATTUSBEnumJobStatus(string driverName)
        {
            return WinAPINative.ATTUSBEnumJobStatus(driverName);
        }

        internal static int ATTUSBGetPrinterStatus(string driverName)
        {
            return WinAPINative.ATTUSBGetPrinterStatus(driverName);
        }

        internal static int ATTUSBSetPrinterStatus(string driverName, string status)
        {
            return WinAPINative.ATTUSBSetPrinterStatus(driverName, status);
        }

        #endregion
    }
}
