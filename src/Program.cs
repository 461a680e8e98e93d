/*
 * Command-line front end that joins its arguments into one command and answers it through
 * UsbBulkOperator, the job functions of WinAPIWrapper, and wmic. Main handles the version, read
 * and test switches itself, sends ordinary commands to the device, and routes commands with
 * certain prefixes to SpecialCommandExecute. RESTHandleJobs polls the device status and the
 * current job together, writes the device status into the job, and deletes jobs once they are
 * finished. A second class maps status keys to text from a localized XML file chosen by product
 * code and culture.
 */
using Elmevik.Automation.Test.Tool;
using System;
using System.Reflection;
using System.Threading;
using System.Xml;

namespace Elmevik.Automation.Test.Tool
{
    class Program
    {
        /// <summary>
        /// Bit flags tested against the job status that WinAPIWrapper returns; one status can carry
        /// several flags, so each is checked with a bitwise AND, e.g. 18 = 2|16 means printing with
        /// an error.
        /// </summary>
        static int JOB_STATUS_ERROR = 2;
        static int JOB_STATUS_SPOOLING = 8;
        static int JOB_STATUS_PRINTING = 16;
        static int JOB_STATUS_PRINTED = 128;

        /// <summary>
        /// Copy of the raw arguments, so the rest subcommands can check how many words were given,
        /// which the joined command string no longer shows.
        /// </summary>
        static string[] originalArgs;

        static void Main(string[] args)
        {
            string commandContent = string.Empty;
            originalArgs = new string[args.Length];

            // Joins the arguments with single spaces; e.g. args {"rest","job"} become "rest job"
            // once the trailing space is trimmed.
            for (int i = 0; i < args.Length; i++)
            {
                commandContent += args[i];
                commandContent += " ";
                originalArgs[i] = args[i];
            }
            commandContent = commandContent.Trim();

            // With no arguments, or only blank ones, nothing is done and the process exits.
            if (!string.IsNullOrEmpty(commandContent))
            {
                if (commandContent == "/v") //version
                {
                    Console.WriteLine("ATT Version: " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString());
                }
                else if (commandContent == "/r") //read message
                {
                    // /r reads whatever the device has ready, without sending a command and
                    // without checking that a device is connected.
                    string attMessage = UsbBulkOperator.Instance.ATTBulkGetString();

                    // Removes up to three trailing CR LF pairs; e.g. "OK\r\n\r\n" becomes "OK".
                    // The same loop recurs wherever device or command output is printed.
                    for (int i = 0; i < 3; i++)
                    {
                        if (attMessage.EndsWith("\r\n"))
                        {
                            attMessage = attMessage.Substring(0, attMessage.Length - 2);
                        }
                    }

                    Console.WriteLine(attMessage);
                }
                else if (commandContent == "/t") //test only
                {
                    Console.WriteLine("Only For ATT Test.");
                }
                else//normal command
                {
                    // Only ordinary commands pass through this check; /v, /r and /t are handled
                    // without it.
                    if (UsbBulkOperator.Instance.IsATTDeviceConnected)
                    {
                        // The log file is deleted and recreated empty on every connected run;
                        // Close releases the stream that File.Create opens, so the file is not
                        // left open.
                        string logFile = "temp_attFW.log";
                        if (System.IO.File.Exists(logFile))
                        {
                            System.IO.File.Delete(logFile);
                        }
                        System.IO.File.Create(logFile).Close();

                        if (IsNeedSpecialExecute(commandContent))
                        {
                            SpecialCommandExecute(commandContent);
                        }
                        else
                        {
                            // Sends the command text with its original casing and prints the
                            // device's reply.
                            string attMessage = UsbBulkOperator.Instance.ATTBulkSendStringAndGet(commandContent);

                            for (int i = 0; i < 3; i++)
                            {
                                if (attMessage.EndsWith("\r\n"))
                                {
                                    attMessage = attMessage.Substring(0, attMessage.Length - 2);
                                }
                            }

                            Console.WriteLine(attMessage);
                        }
                    }
                    else
                        Console.WriteLine("No ATT device connected.");
                }

            }
        }

        /// <summary>
        /// Matches case-insensitively by prefix. Every prefix except canceljob needs a following
        /// space, so "print" alone takes the normal path, while canceljob followed by anything,
        /// even "canceljob5", is special.
        /// </summary>
        private static bool IsNeedSpecialExecute(string command)
        { 
            bool isNeed = false;
            string checkCommand = command.ToLower();
            if (checkCommand.StartsWith("canceljob") || checkCommand.StartsWith("ota ") || checkCommand.StartsWith("query ") || checkCommand.StartsWith("rest ") || checkCommand.StartsWith("print "))
            {
                isNeed = true;
            }
            return isNeed;
        }

        /// <summary>
        /// Picks a handler by lowercase prefix but passes the original command on. The canceljob
        /// test sits outside the if chain, yet a command starting with canceljob cannot match any
        /// earlier prefix, so at most one handler runs.
        /// </summary>
        private static void SpecialCommandExecute(string command)
        {
            string commandLower = command.ToLower();
            string ret = string.Empty;
            // ota and print differ only in the notice printed before sending and in how the reply
            // is shown.
            if (commandLower.StartsWith("ota "))
            {
                Console.WriteLine("Start sending file. This may need 1 minute.");
                ret = UsbBulkOperator.Instance.ATTBulkSendStringAndGet(command);

                for (int i = 0; i < 3; i++)
                {
                    if (ret.EndsWith("\r\n"))
                    {
                        ret = ret.Substring(0, ret.Length - 2);
                    }
                }

                Console.WriteLine(ret);
            }
            else if (commandLower.StartsWith("print "))
            {
                Console.WriteLine("Start sending file.");
                ret = UsbBulkOperator.Instance.ATTBulkSendStringAndGet(command);

                for (int i = 0; i < 3; i++)
                {
                    if (ret.EndsWith("\r\n"))
                    {
                        ret = ret.Substring(0, ret.Length - 2);
                    }
                }

                Console.WriteLine("ret: " + ret);

                // This only reports; the reply is matched case-sensitively, and nothing further is
                // sent either way.
                if (ret.Contains("Fail to") || ret.Contains("Error "))
                {
                    Console.WriteLine("Print stopped.");
                }
            }
            else if (commandLower.StartsWith("query "))
            {
                // Only query status is handled; other query subcommands print nothing.
                if(commandLower.StartsWith("query status"))
                {
                    string ret_printer = UsbBulkOperator.Instance.ATTCheckPrintStatus();
                    for (int i = 0; i < 3; i++)
                    {
                        if (ret_printer.EndsWith("\r\n"))
                        {
                            ret_printer = ret_printer.Substring(0, ret_printer.Length - 2);
                        }
                    }
                    Console.WriteLine(ret_printer);
                }
            }
            else if (commandLower.StartsWith("rest "))
            {
                if (commandLower.StartsWith("rest service fennel keepjobs"))
                {
                    // The counts are of raw arguments, so the subcommand words must be passed
                    // separately; e.g. rest service fennel keepjobs is exactly four.
                    if (originalArgs.Length == 4)
                    {
                        RESTFennelKeepJobsInSpooler();
                    }
                    else
                    {
                        Console.WriteLine("Invalid parameters for \"rest service fennel keepjobs\" command.");
                    }
                }
                else if (commandLower.StartsWith("rest job"))
                {
                    if (originalArgs.Length == 2)
                    {
                        RESTHandleJobs();
                    }
                    else
                    {
                        Console.WriteLine("Invalid parameters for \"rest job\" command.");
                    }
                }
                else if (commandLower.StartsWith("rest getstatus job"))
                {
                    if(originalArgs.Length == 3)
                    {
                        // The job id read first is then used to fetch that same job's status.
                        int nCurrentJobId = WinAPIWrapper.ATTUSBGetCurrentJobID("Weltetro Photo Printer");
                        Console.WriteLine("get current job status:{0}", WinAPIWrapper.ATTUSBGetJobStatus("Weltetro Photo Printer", nCurrentJobId));
                    }
                    else
                    {
                        Console.WriteLine("Invalid parameters for \"rest getstatus job\" command.");
                    }
                }
                else if (commandLower.StartsWith("rest get jobid"))
                {
                    if (originalArgs.Length == 3)
                    {
                        int nCurrentJobId = WinAPIWrapper.ATTUSBGetCurrentJobID("Weltetro Photo Printer");
                        Console.WriteLine("get current job id:{0}", nCurrentJobId);
                    }
                    else
                    {
                        Console.WriteLine("Invalid parameters for \"rest get jobid\" command.");
                    }
                }
                else if (commandLower.StartsWith("rest delete jobid"))
                {
                    if (originalArgs.Length == 3)
                    {
                        int ret_op = WinAPIWrapper.ATTUSBDeleteCurrentJob("Weltetro Photo Printer");
                        Console.WriteLine("delete current job id. ret:{0}", ret_op);
                    }
                    else
                    {
                        Console.WriteLine("Invalid parameters for \"rest delete jobid\" command.");
                    }
                }
            }

            if (commandLower.StartsWith("canceljob"))
            {
                ret = UsbBulkOperator.Instance.ATTCancelPrintJob(command);

                for (int i = 0; i < 3; i++)
                {
                    if (ret.EndsWith("\r\n"))
                    {
                        ret = ret.Substring(0, ret.Length - 2);
                    }
                }

                Console.WriteLine(ret);
            }
        }

        /// <summary>
        /// Polls until the current job is done or the loop has to stop. Each pass reads the device
        /// status and maps it to a localized printing or standby text. It then reads the current
        /// job id and status and acts on the job's flags. Spooling or printing waits; an error flag
        /// ends the loop. Otherwise the device status is written into the job, and the job is
        /// deleted once the job id has moved on or the device reports standby. A continue jumps to
        /// the while test, so the loop repeats only while printing is true.
        /// </summary>
        private static void RESTHandleJobs()
        { 
            bool printing = false;
            bool spooler_printed_flag = false;
            bool printer_printed_flag_first_fetch = true;
            string statusStr = string.Empty;
            string printerStatus = string.Empty;
            int currentJobId;
            int currentJobStatus;
            // Waits are in milliseconds: 2 s between polls, and 15 s around job state changes and
            // deletions; nTimeout is in minutes.
            int nInterval = 2000;
            int nWaitTime = 15000;
            int nTimeout = 2;
            DateTime datetimeWaiting = DateTime.Now;

            do
            {
                // Uses the Minutes component of the elapsed time, so with nTimeout 2 the loop
                // stops at the first check after three full minutes.
                if (DateTime.Now.Subtract(datetimeWaiting).Minutes > nTimeout)
                {
                    Console.WriteLine("Loop Timeout exit.");
                    break;
                }
                statusStr = UsbBulkOperator.Instance.ATTCheckPrintStatus();
                for (int i = 0; i < 3; i++)
                {
                    if (statusStr.EndsWith("\r\n"))
                    {
                        statusStr = statusStr.Substring(0, statusStr.Length - 2);
                    }
                }

                printerStatus = UsbBulkOperator.Instance.ParsePrinterStatus(statusStr);
                Console.WriteLine("printer status:{0}", printerStatus);

                // Busy states set printing so the do-while repeats, and idle clears it. Any other
                // value, sleep included, keeps the raw parsed text and also clears printing.
                switch (printerStatus)
                {
                    case "init":
                    case "processing":
                    case "updating":
                        printing = true;
                        printerStatus = ElmevikPrinterProtocolOperator.Instance.ParseStatusStringCode("EPrinting");
                        break;
                    case "idle":
                        printing = false;
                        printerStatus = ElmevikPrinterProtocolOperator.Instance.ParseStatusStringCode("EStandby");
                        break;
                    default:
                        printing = false;
                        break;
                }

                currentJobId = WinAPIWrapper.ATTUSBGetCurrentJobID("Weltetro Photo Printer");
                Console.WriteLine("current job id:{0}", currentJobId);
                currentJobStatus = WinAPIWrapper.ATTUSBGetJobStatus("Weltetro Photo Printer", currentJobId);
                Console.WriteLine("current job spooler status:{0}", currentJobStatus);

                Thread.Sleep(nInterval);

                // A job id of zero or less leads to the final else branch, which stops the loop.
                if (currentJobId > 0)
                {
                    // Printing and spooling are tested before printed, so a status with both kinds
                    // of bits is treated as still in progress.
                    if ((currentJobStatus & JOB_STATUS_PRINTING) != 0 || (currentJobStatus & JOB_STATUS_SPOOLING) != 0)
                    {
                        printing = true;
                        spooler_printed_flag = true;

                        if ((currentJobStatus & JOB_STATUS_ERROR) != 0)
                        {
                            Console.WriteLine("Found spooler job error status.");
                            // Only a status other than the printing and standby texts, such as an
                            // error text, is copied into the failed job before leaving.
                            if (string.Compare(printerStatus, ElmevikPrinterProtocolOperator.Instance.ParseStatusStringCode("EStandby")) != 0 && 
                                string.Compare(printerStatus, ElmevikPrinterProtocolOperator.Instance.ParseStatusStringCode("EPrinting")) != 0)
                            {
                                WinAPIWrapper.ATTUSBSetJobStatus("Weltetro Photo Printer", currentJobId, printerStatus);
                                Console.WriteLine("set job status:{0}", printerStatus);
                            }
                            Console.WriteLine("Loop exit because hit of spooler error status.");
                            break;
                        }
                        else
                        {
                            Thread.Sleep(nInterval);
                            continue;
                        }
                        
                    }
                    else if ((currentJobStatus & JOB_STATUS_PRINTED) != 0)
                    {
                        // The 15 s wait happens once per job: on the first printed pass, or right
                        // after spooling was seen. Both flags are then cleared until a deletion
                        // sets the first-fetch flag again.
                        if (spooler_printed_flag || printer_printed_flag_first_fetch)
                        {
                            Thread.Sleep(nWaitTime);
                            Console.WriteLine("Spooler printing to printed.");
                            spooler_printed_flag = false;
                            printer_printed_flag_first_fetch = false;
                        }
                        
                        statusStr = UsbBulkOperator.Instance.ATTCheckPrintStatus();
                        for (int i = 0; i < 3; i++)
                        {
                            if (statusStr.EndsWith("\r\n"))
                            {
                                statusStr = statusStr.Substring(0, statusStr.Length - 2);
                            }
                        }

                        printerStatus = UsbBulkOperator.Instance.ParsePrinterStatus(statusStr);
                        Console.WriteLine("printer status:{0}", printerStatus);

                        // Unlike the first mapping, sleep also maps to standby here; printing is
                        // left unchanged, so it still reflects the first device poll of this pass.
                        switch (printerStatus)
                        {
                            case "init":
                            case "processing":
                            case "updating":
                                printerStatus = ElmevikPrinterProtocolOperator.Instance.ParseStatusStringCode("EPrinting");
                                break;
                            case "idle":
                            case "sleep":
                                printerStatus = ElmevikPrinterProtocolOperator.Instance.ParseStatusStringCode("EStandby");
                                break;
                        }

                        // When no status text is available, the job is left untouched and the pass
                        // ends; the loop then repeats only if printing is true.
                        if(string.IsNullOrEmpty(printerStatus))
                        {
                            Console.WriteLine("Not get status from firmware.");
                        }
                        else
                        {
                            WinAPIWrapper.ATTUSBSetJobStatus("Weltetro Photo Printer", currentJobId, printerStatus);
                            Console.WriteLine("set job status:{0}", printerStatus);
                            Thread.Sleep(nInterval);

                            int next_jobid = WinAPIWrapper.ATTUSBGetCurrentJobID("Weltetro Photo Printer");
                            Console.WriteLine("latest current job id:{0}", next_jobid);
                            // A changed job id means another job is now current, so the old one is
                            // deleted; resetting the first-fetch flag gives the next job its own
                            // 15 s wait.
                            if (next_jobid != currentJobId)
                            {
                                WinAPIWrapper.ATTUSBDeleteJob("Weltetro Photo Printer", currentJobId);
                                Console.WriteLine("delete job id:{0}", currentJobId);
                                Thread.Sleep(nWaitTime);

                                printer_printed_flag_first_fetch = true;
                                continue;
                            }
                            else if (string.Compare(printerStatus, ElmevikPrinterProtocolOperator.Instance.ParseStatusStringCode("EStandby")) == 0)
                            {
                                WinAPIWrapper.ATTUSBDeleteJob("Weltetro Photo Printer", currentJobId);
                                Console.WriteLine("delete job id:{0}", currentJobId);
                                Thread.Sleep(nWaitTime);

                                printer_printed_flag_first_fetch = true;
                                continue;
                            }
                        }
                    }
                    else
                    {
                        // The job has none of the tested flags, so the device status is written
                        // into it and the same delete rules as in the printed case follow.
                        WinAPIWrapper.ATTUSBSetJobStatus("Weltetro Photo Printer", currentJobId, printerStatus);
                        Console.WriteLine("set job status:{0}", printerStatus);
                        Thread.Sleep(nInterval);

                        int next_jobid = WinAPIWrapper.ATTUSBGetCurrentJobID("Weltetro Photo Printer");
                        Console.WriteLine("latest current job id:{0}", next_jobid);

                        if (next_jobid != currentJobId)
                        {
                            WinAPIWrapper.ATTUSBDeleteJob("Weltetro Photo Printer", currentJobId);
                            Console.WriteLine("delete job id:{0}", currentJobId);
                            Thread.Sleep(nWaitTime);

                            printer_printed_flag_first_fetch = true;
                            continue;
                        }
                        else if (string.Compare(printerStatus, ElmevikPrinterProtocolOperator.Instance.ParseStatusStringCode("EStandby")) == 0)
                        {
                            WinAPIWrapper.ATTUSBDeleteJob("Weltetro Photo Printer", currentJobId);
                            Console.WriteLine("delete job id:{0}", currentJobId);
                            Thread.Sleep(nWaitTime);

                            printer_printed_flag_first_fetch = true;
                            continue;
                        }
                    }
                }
                else
                {
                    Console.WriteLine("current job id unavailable. exit.");
                    printing = false;
                    break;
                }
            }
            while (printing);
        }

        /// <summary>
        /// Turns on KeepPrintedJobs through wmic for each printer whose name is returned. The names
        /// come back separated by semicolons. Empty entries are skipped, and names containing a
        /// double quote are skipped because each name is written inside double quotes in the wmic
        /// filter.
        /// </summary>
        private static void RESTFennelKeepJobsInSpooler()
        {
            string names = WinAPIWrapper.GetATTUSBPrinterNames("Weltetro Photo Printer");
            if (!string.IsNullOrEmpty(names))
                {
                    string[] printer_names = names.Split(';');
                    foreach (string name in printer_names)
                    {
                        if (!string.IsNullOrEmpty(name) && !name.Contains("\""))
                        {
                            string arguments = "printer where Name=\"" + name + "\" set KeepPrintedJobs=TRUE";
                            Console.WriteLine(ExecuteCommand("wmic", arguments));
                        }
                    }
                }
        }

        /// <summary>
        /// Runs a program without a window and returns its standard output, with up to three
        /// trailing CR LF pairs removed.
        /// </summary>
        private static string ExecuteCommand(string command, string arguments)
        {
            string result = string.Empty;
            int nTimeout = 5000;
            System.Diagnostics.Process process = new System.Diagnostics.Process();
            process.StartInfo.FileName = command;
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.Arguments = arguments;
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.RedirectStandardOutput = true;

            process.Start();
            // Output is read to the end before waiting, so a child that fills the redirected pipe
            // can still finish; the wait afterwards is capped at 5 s.
            result = process.StandardOutput.ReadToEnd();
            process.WaitForExit(nTimeout);
            process.Dispose();

            for (int i = 0; i < 3; i++)
            {
                if (result.EndsWith("\r\n"))
                {
                    result = result.Substring(0, result.Length - 2);
                }
            }

            return result;
        }
    }

    /// <summary>
    /// Lazily created single instance that turns status keys and error numbers into localized text,
    /// read from an XML file that its constructor loads once.
    /// </summary>
    public class ElmevikPrinterProtocolOperator
    {
        private static ElmevikPrinterProtocolOperator instance = null;
        private System.Xml.XmlDocument translationXMLDoc_ErrorCode = null;
        private System.Xml.XmlNode translationNode_ErrorCode = null;

        public static ElmevikPrinterProtocolOperator Instance
        {
            get
            {
                if (instance == null)
                    instance = new ElmevikPrinterProtocolOperator();
                return instance;
            }
        }

        /// <summary>
        /// Uses the absolute value, so -35 and 35 both look up key E35; when that key is missing,
        /// the result is the EUnknownError text followed by 35.
        /// </summary>
        public string ParseStatusErrorCode(int error)
        {
            int originalError = Math.Abs(error);
            string codeKey = "E" + originalError;
            string retStr = GetErrorCodeStringFromKey(codeKey);

            if (string.IsNullOrEmpty(retStr))
            {
                retStr = GetErrorCodeStringFromKey("EUnknownError") + originalError;
            }

            return retStr;
        }

        /// <summary>
        /// If neither the code nor EUnknownError is found, the result is just the code itself, e.g.
        /// "EStandby", so repeated calls with one key still return equal strings for comparison.
        /// </summary>
        public string ParseStatusStringCode(string code)
        {
            string retStr = GetErrorCodeStringFromKey(code);

            if (string.IsNullOrEmpty(retStr))
            {
                retStr = GetErrorCodeStringFromKey("EUnknownError") + code;
            }

            return retStr;
        }

        private ElmevikPrinterProtocolOperator()
        {
            InitLocalizationErrorCode();
        }

        private string GetErrorCodeStringFromKey(string keyName)
        {
            string retString = string.Empty;

            System.Xml.XmlNode messageNode = null;

            // The root element is cached on first use. When no file was loaded, the document has
            // no root, so this stays null and every lookup returns an empty string.
            if (translationNode_ErrorCode == null)
            {
                translationNode_ErrorCode = translationXMLDoc_ErrorCode.DocumentElement;
            }

            if (translationNode_ErrorCode != null)
            {
                // The key is evaluated as an XPath relative to the root, so it matches a child
                // element named after the key.
                messageNode = translationNode_ErrorCode.SelectSingleNode(keyName);
            }

            if (messageNode != null)
            {
                retString = messageNode.InnerText;
            }

            return retString;
        }

        private void InitLocalizationErrorCode()
        {
            if (translationXMLDoc_ErrorCode == null)
            {
                translationXMLDoc_ErrorCode = new XmlDocument();

                // The product code from UsbBulkOperator selects which set of localization files is
                // looked for.
                string printerProductId = UsbBulkOperator.Instance.GetProductCode();

                // The file name is built next to the executable from the product code and the
                // lowercased culture name, e.g. culture de-DE gives Loc_<product
                // code>_Error_de-de.xml. If that file is missing, en-us is tried next, and without
                // either file the document stays empty.
                string transFilePath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + @"\" + "Loc_" + printerProductId + "_Error_" + System.Globalization.CultureInfo.CurrentCulture.Name.ToLower() + ".xml";
                if (System.IO.File.Exists(transFilePath))
                {
                    translationXMLDoc_ErrorCode.Load(transFilePath);
                    Console.WriteLine("Load localization file " + transFilePath);
                }
                else
                {
                    Console.WriteLine("Not found localization file " + transFilePath);
                    Console.WriteLine("Try Localization en-us as default.");
                    transFilePath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + @"\" + "Loc_" + printerProductId + "_Error_en-us.xml";
                    if (System.IO.File.Exists(transFilePath))
                    {
                        translationXMLDoc_ErrorCode.Load(transFilePath);
                        Console.WriteLine("Load localization file " + transFilePath);
                    }
                    else
                    {
                        Console.WriteLine("Not found localization file " + transFilePath);
                    }
                }
            }
        }
    }
}
