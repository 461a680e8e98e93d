/*
 * Points the shared Logger at a new builder for each test and checks what it writes.
 * Logger.Instance is a single object shared by the tests, so any test that changes IsLogOn sets it
 * back to true.
 */
using System;
using System.Text;
using Elmevik.Automation.Test.Tool;
using Xunit;

namespace ATT.Tests
{
    public class LoggerTests
    {
        private readonly StringBuilder log = new StringBuilder();

        public LoggerTests()
        {
            Logger.Instance.SetOuterBuilder(log);
        }

        [Fact]
        public void IsLogOnGatesLogInfoButNotLogError()
        {
            Logger.Instance.IsLogOn = false;
            Logger.Instance.LogInfo("hidden {0}", 1);
            Logger.Instance.LogError("jam {0}", 5);
            Logger.Instance.IsLogOn = true;
            Logger.Instance.LogInfo("shown");

            // Splits on NewLine and drops empty entries, so the trailing line break adds no line.
            string[] lines = log.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(2, lines.Length);
            Assert.EndsWith(" : jam 5", lines[0]);
            Assert.EndsWith(" : shown", lines[1]);
        }

        [Fact]
        public void TheTimestampUsesThe24HourClock()
        {
            // A time zone where it is now about 15:00, so a 12-hour clock would write 03.
            int offset = (15 - DateTime.UtcNow.Hour + 36) % 24 - 12;
            string oldZone = Environment.GetEnvironmentVariable("TZ");
            // The sign in POSIX Etc zones is inverted: for UTC hour 10, the offset is
            // (15-10+36)%24-12 = 5, and Etc/GMT-5 is UTC+5, which gives 15:00. The offset stays
            // within -12..11.
            Environment.SetEnvironmentVariable("TZ", offset == 0 ? "Etc/GMT" : "Etc/GMT" + (offset > 0 ? "-" : "+") + Math.Abs(offset));
            // Without clearing the cache, DateTime.Now would keep using the zone that was read
            // earlier.
            TimeZoneInfo.ClearCachedData();
            try
            {
                Logger.Instance.LogError("jam");
                string hour = DateTime.Now.ToString("HH");

                // Confirms the zone took effect, since a 12-hour clock would show 03 here instead
                // of 15.
                Assert.True(DateTime.Now.Hour >= 13);
                // The builder is new for this test, so characters 11 and 12 belong to the first
                // line's timestamp.
                Assert.Equal(hour, log.ToString().Substring(11, 2));
            }
            finally
            {
                Environment.SetEnvironmentVariable("TZ", oldZone);
                TimeZoneInfo.ClearCachedData();
            }
        }
    }
}
