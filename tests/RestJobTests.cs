/*
 * Runs "rest job" on a folder with one queue and checks its output and the jobs file it leaves
 * behind. Each queue line is a driver name, a tab, then the queue name. Each jobs line is an id, a
 * status number and a text.
 */
using Xunit;

namespace ATT.Tests
{
    public class RestJobTests
    {
        private readonly Printer printer = new Printer();

        public RestJobTests()
        {
            printer.Write("queues", "Weltetro Photo Printer\tWeltetro Photo Printer\n");
        }

        [Fact]
        public void RestJobEndsWhenTheSpoolerHasNoJob()
        {
            string output = printer.Run("rest", "job");

            Assert.Contains("printer status:idle\n", output);
            // With no jobs file, the current job id is 0, and the command stops there.
            Assert.EndsWith("current job id:0\ncurrent job spooler status:0\ncurrent job id unavailable. exit.\n", output);
        }

        [Fact]
        public void APrintingJobWithTheSpoolerErrorBitGetsThePrintersErrorText()
        {
            printer.Write("error", "5\n");
            // Status 18 is 16 + 2: the printing bit plus the spooler error bit named in the test.
            // The error file supplies printer error 5.
            printer.Write("jobs", "8 18 \n");

            string output = printer.Run("rest", "job");

            Assert.Contains("printer status:Unknown error: 5\n", output);
            Assert.EndsWith("Found spooler job error status.\nset job status:Unknown error: 5\nLoop exit because hit of spooler error status.\n", output);
            // The printer's error text is written into the text field of job 8.
            Assert.Equal("8 18 Unknown error: 5\n", printer.Read("jobs"));
        }
    }

    public class RestJobPrintedTests
    {
        [Fact]
        public void APrintedJobGetsTheStandbyTextAndIsDeleted()
        {
            // This test builds its own Printer and queues file instead of relying on a
            // constructor.
            Printer printer = new Printer();
            printer.Write("queues", "Weltetro Photo Printer\tWeltetro Photo Printer\n");
            printer.Write("jobs", "7 128 \n");

            string output = printer.Run("rest", "job");

            Assert.Contains("set job status:Standby\nlatest current job id:7\ndelete job id:7\n", output);
            // Once the printed job is deleted, the jobs file is left empty.
            Assert.Equal("", printer.Read("jobs"));
        }
    }
}
