/*
 * Runs the "rest" spooler commands against three queues and two jobs. Job 7 is on the first line,
 * and the tests treat it as the current job. The middle queue uses another driver. The last test
 * checks that a command with one word too many is refused and leaves the jobs untouched.
 */
using Xunit;

namespace ATT.Tests
{
    public class SpoolerCommandTests
    {
        private readonly Printer printer = new Printer();

        public SpoolerCommandTests()
        {
            printer.Write("queues", "Weltetro Photo Printer\tWeltetro Photo Printer\nOther Driver\tOffice Laser\nWeltetro Photo Printer\tWeltetro Photo Printer (Copy 1)\n");
            printer.Write("jobs", "7 128 \n8 16 \n");
        }

        [Fact]
        public void GetJobIdPrintsTheCurrentJob()
        {
            // Job 7 comes first in the jobs file, so it is the current job.
            Assert.Equal("get current job id:7\n", printer.Run("rest", "get", "jobid"));
        }

        [Fact]
        public void GetStatusJobPrintsTheCurrentJobsSpoolerStatus()
        {
            Assert.Equal("get current job status:128\n", printer.Run("rest", "getstatus", "job"));
        }

        [Fact]
        public void DeleteJobIdDeletesTheCurrentJob()
        {
            // Only job 7's line is removed, and job 8's line is kept unchanged.
            Assert.Equal("delete current job id. ret:0\n", printer.Run("rest", "delete", "jobid"));
            Assert.Equal("8 16 \n", printer.Read("jobs"));
        }

        [Fact]
        public void KeepJobsSetsKeepPrintedJobsOnEachQueueOfTheDriver()
        {
            string output = printer.Run("rest", "service", "fennel", "keepjobs");

            // Only the two queues whose driver is Weltetro Photo Printer are changed. Office Laser
            // is skipped because its driver is Other Driver.
            Assert.Equal("Set KeepPrintedJobs=TRUE on printer \"Weltetro Photo Printer\".\nSet KeepPrintedJobs=TRUE on printer \"Weltetro Photo Printer (Copy 1)\".\n", output);
            Assert.Equal("Weltetro Photo Printer\tKeepPrintedJobs=TRUE\nWeltetro Photo Printer (Copy 1)\tKeepPrintedJobs=TRUE\n", printer.Read("printer_settings"));
        }

        [Theory]
        [InlineData("rest service fennel keepjobs now")]
        [InlineData("rest job now")]
        [InlineData("rest getstatus job now")]
        [InlineData("rest get jobid now")]
        [InlineData("rest delete jobid now")]
        public void AWrongWordCountIsRefused(string command)
        {
            // Splitting on spaces passes each word as its own argument, just as a user would type
            // them.
            string output = printer.Run(command.Split(' '));

            // Each command ends in " now", which is 4 characters. Cutting them off gives the
            // command named in the message, so "rest job now" gives "rest job".
            Assert.Equal("Invalid parameters for \"" + command.Substring(0, command.Length - 4) + "\" command.\n", output);
            // A refused command leaves the jobs file exactly as the constructor wrote it.
            Assert.Equal("7 128 \n8 16 \n", printer.Read("jobs"));
        }
    }
}
