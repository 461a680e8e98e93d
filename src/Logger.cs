/*
 * Collects timestamped log lines into a caller-supplied StringBuilder through one shared, lazily
 * created instance. Each log call formats one entry in a private scratch builder. FlushLog copies
 * that entry as a new line into the outer builder when one has been set, and the scratch builder
 * is then emptied. Info entries depend on IsLogOn; error entries do not.
 */
using System;
using System.Text;

namespace Elmevik.Automation.Test.Tool
{
    public class Logger
    {
        private static Logger logger = null;

        private bool isLogOn = false;

        /// <summary>
        /// Scratch buffer that holds one entry at a time; it is cleared after every flush, so it is
        /// empty between calls.
        /// </summary>
        private StringBuilder devBuilder = null;

        /// <summary>
        /// Destination set by the caller; while it stays null, entries are formatted and then
        /// dropped.
        /// </summary>
        private StringBuilder outerBuilder = null;

        public static Logger Instance
        {
            get
            {
                if (logger == null)
                {
                    logger = new Logger();
                }
                return logger;
            }
        }

        public bool IsLogOn
        {
            get
            {
                return isLogOn;
            }

            set
            {
                isLogOn = value;
            }
        }

        private Logger()
        {
            devBuilder = new StringBuilder();
        }

        public void SetOuterBuilder(StringBuilder outerBuilder)
        {
            this.outerBuilder = outerBuilder;
        }

        /// <summary>
        /// Stores the same reference as SetOuterBuilder; only the reference is kept, so reassigning
        /// the caller's variable afterwards does not redirect logging.
        /// </summary>
        public void SetBuilder(ref StringBuilder outerBuilder)
        {
            this.outerBuilder = outerBuilder;
        }

        public void LogInfo(string message)
        {
            if (IsLogOn)
            {
                devBuilder.Append(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff"));
                devBuilder.Append(" : ");
                devBuilder.Append(message);
                FlushLog();
                // Clearing after the flush keeps each entry to one line; without it, the next
                // entry would repeat this one's text.
                devBuilder.Remove(0, devBuilder.Length);
            }
        }

        public void LogInfo(string format, params object[] args)
        {
            if (IsLogOn)
            {
                devBuilder.Append(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff"));
                devBuilder.Append(" : ");
                devBuilder.Append(string.Format(format, args));
                FlushLog();
                devBuilder.Remove(0, devBuilder.Length);
            }
        }

        /// <summary>
        /// Unlike LogInfo, this runs regardless of IsLogOn.
        /// </summary>
        public void LogError(string message)
        {
            devBuilder.Append(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff"));
            devBuilder.Append(" : ");
            devBuilder.Append(message);
            FlushLog();
            devBuilder.Remove(0, devBuilder.Length);
        }

        public void LogError(string format, params object[] args)
        {
            devBuilder.Append(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff"));
            devBuilder.Append(" : ");
            devBuilder.Append(string.Format(format, args));
            FlushLog();
            devBuilder.Remove(0, devBuilder.Length);
        }

        public void FlushLog()
        {
            if (outerBuilder != null)
            {
                outerBuilder.AppendLine(devBuilder.ToString());
            }
        }
    }
}
