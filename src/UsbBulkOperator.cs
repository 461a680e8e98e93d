using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Elmevik.Automation.Test.Tool
{
    /// <summary>
    /// Lazily created single instance that talks to the first listed ATT printer interface through
    /// WinAPIWrapper's bulk calls.
    /// </summary>
    public class UsbBulkOperator
    {
        private static UsbBulkOperator instance = null;
        private string interfacePath = null;

        public static UsbBulkOperator Instance
        {
            get
            {
                if (instance == null)
                    instance = new UsbBulkOperator();
                return instance;
            }
        }

        /// <summary>
        /// The first line of ListUSBPrintInterfacePath, listed once; an empty string when no
        /// printer is plugged in.
        /// </summary>
        private string InterfacePath
        {
            get
            {
                if (interfacePath == null)
                {
                    interfacePath = WinAPIWrapper.ListUSBPrintInterfacePath().Split(new string[] { Environment.NewLine }, StringSplitOptions.None)[0];
                }
                return interfacePath;
            }
        }

        public bool IsATTDeviceConnected
        {
            get
            {
                return !string.IsNullOrEmpty(InterfacePath);
            }
        }

        public string ATTBulkGetString()
        {
            return WinAPIWrapper.BulkGetString(InterfacePath);
        }

        /// <summary>
        /// "print &lt;file&gt;" and "ota &lt;file&gt;" send the command word and the file name, and
        /// the reply comes back through a file; any other command is sent as it is.
        /// </summary>
        public string ATTBulkSendStringAndGet(string command)
        {
            string commandLower = command.ToLower();
            if (commandLower.StartsWith("print ") || commandLower.StartsWith("ota "))
            {
                int separator = command.IndexOf(' ');
                return WinAPIWrapper.BulkSendString2AndGet(InterfacePath, command.Substring(0, separator), command.Substring(separator + 1));
            }
            return WinAPIWrapper.BulkSendStringAndGet(InterfacePath, command);
        }

        public string ATTCheckPrintStatus()
        {
            return WinAPIWrapper.BulkSendStringAndGet(InterfacePath, "query status");
        }

        public string ATTCancelPrintJob(string command)
        {
            return WinAPIWrapper.BulkSendStringAndGet(InterfacePath, command);
        }

        /// <summary>
        /// Reads the state and error elements of a status reply (a header line, then XML). A
        /// nonzero error code gives its localized text, otherwise the state word; a reply without
        /// a status gives an empty string.
        /// </summary>
        public string ParsePrinterStatus(string statusReply)
        {
            string status = string.Empty;
            int xmlStartIndex = statusReply.IndexOf('<');
            if (xmlStartIndex < 0)
            {
                return status;
            }

            try
            {
                XElement root = XDocument.Parse(statusReply.Substring(xmlStartIndex)).Root;
                XElement state = root.DescendantsAndSelf("state").FirstOrDefault();
                XElement error = root.DescendantsAndSelf("error").FirstOrDefault();
                int errorCode;
                if (error != null && int.TryParse(error.Value.Trim(), out errorCode) && errorCode != 0)
                {
                    status = ElmevikPrinterProtocolOperator.Instance.ParseStatusErrorCode(errorCode);
                }
                else if (state != null)
                {
                    status = state.Value.Trim();
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.LogInfo("ParsePrinterStatus format xml error {0}", ex.Message);
            }

            return status;
        }

        /// <summary>
        /// The product id of the interface path "...#vid_XXXX&amp;pid_YYYY#...", as written there;
        /// an empty string when there is none.
        /// </summary>
        public string GetProductCode()
        {
            Match match = Regex.Match(InterfacePath, @"pid_([0-9a-fA-F]{4})");
            return match.Success ? match.Groups[1].Value : string.Empty;
        }
    }
}
