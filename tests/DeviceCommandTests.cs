/*
 * Runs the tool on a new printer folder and compares what it writes to standard output, with each
 * line ending in "\n". Several tests run it more than once on the same folder to show what carries
 * over between runs. The last reply is read back by /r, a print leaves the status at processing,
 * canceljob returns it to idle, and ota leaves it updating. Other tests change the interface list
 * file that Printer writes to cover a missing printer and a printer listed under another name.
 */
using System.IO;
using Elmevik.Automation.Test.Tool;
using Xunit;

namespace ATT.Tests
{
    public class DeviceCommandTests
    {
        /// <summary>
        /// Printer.InterfacePath with its ampersand written as &amp;amp;, as it appears inside the
        /// XML reply.
        /// </summary>
        private const string EscapedPath = @"\\?\usb#vid_7e1e&amp;pid_0701#W0001#{28d78fad-5a12-11d1-ae5b-0000f803a8c2}";

        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets its own empty folder.
        /// </summary>
        private readonly Printer printer = new Printer();

        [Fact]
        public void VersionPrintsTheAssemblyVersion()
        {
            // Logger's assembly is the tool's own, so the expected text follows its version
            // without being written out here.
            Assert.Equal("ATT Version: " + typeof(Logger).Assembly.GetName().Version + "\n", printer.Run("/v"));
        }

        [Fact]
        public void TestSwitchPrintsItsLine()
        {
            Assert.Equal("Only For ATT Test.\n", printer.Run("/t"));
        }

        [Fact]
        public void OtherTextIsSentAndTheReplyReindented()
        {
            // The reply starts with a status line, and each child element of the XML that follows
            // is indented by two spaces.
            Assert.StartsWith("OK\n<info>\n  <interface>" + EscapedPath + "</interface>\n  <state>idle</state>", printer.Run("get", "info"));
        }

        [Fact]
        public void ReadShowsTheLastReplyInALaterRun()
        {
            string reply = printer.Run("get", "info");

            // The output of /r must match the earlier run exactly, status line and indentation
            // included.
            Assert.Equal(reply, printer.Run("/r"));
        }

        [Fact]
        public void PrintSendsTheFile()
        {
            File.WriteAllText(Path.Combine(printer.Folder, "photo.jpg"), "JPG");

            string output = printer.Run("print", "photo.jpg");

            // The bytes element counts the file's contents: "JPG" gives 3.
            Assert.Equal("Start sending file.\nret: OK\n<print><file>photo.jpg</file><bytes>3</bytes></print>\n", output);
        }

        [Fact]
        public void PrintOfAMissingFileStops()
        {
            // A missing file produces an error number after the send message and stops the print.
            Assert.Equal("Start sending file.\nret: Fail to send string data. Error: 2\nPrint stopped.\n", printer.Run("print", "missing.jpg"));
        }

        [Fact]
        public void OtaSendsTheFirmwareFile()
        {
            File.WriteAllText(Path.Combine(printer.Folder, "fw.bin"), "FIRMWARE");

            string output = printer.Run("ota", "fw.bin");

            // "FIRMWARE" is 8 bytes long, so bytes is 8. The ota message also warns that the send
            // may take a minute.
            Assert.Equal("Start sending file. This may need 1 minute.\nOK\n<ota><file>fw.bin</file><bytes>8</bytes></ota>\n", output);
            Assert.Contains("<state>updating</state>", printer.Run("query", "status"));
        }

        [Fact]
        public void QueryStatusShowsTheBusyPrinter()
        {
            File.WriteAllText(Path.Combine(printer.Folder, "photo.jpg"), "JPG");
            printer.Run("print", "photo.jpg");

            // The earlier print leaves the printer processing, with error code 0.
            Assert.Equal("OK\n<status>\n  <state>processing</state>\n  <error>0</error>\n</status>\n", printer.Run("query", "status"));
        }

        [Fact]
        public void CancelJobStopsTheBusyPrinter()
        {
            File.WriteAllText(Path.Combine(printer.Folder, "photo.jpg"), "JPG");
            printer.Run("print", "photo.jpg");

            Assert.Contains("<result>cancelled</result>", printer.Run("canceljob"));
            Assert.Contains("<state>idle</state>", printer.Run("query", "status"));
        }

        [Fact]
        public void NoPrinterPluggedIn()
        {
            // Without an interface list file the tool finds no device and reports that instead of
            // sending anything.
            Assert.Equal("No ATT device connected.\n", new Printer(null).Run("get", "info"));
        }

        [Fact]
        public void APrinterListedOnlyAsADeviceInterfaceIsConnected()
        {
            // A list file named usbdevice instead of usbprint still makes the printer count as
            // connected.
            Assert.StartsWith("OK\n<info>", new Printer("usbdevice").Run("get", "info"));
        }
    }
}
