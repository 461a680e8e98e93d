/*
 * Gives each test its own folder under the temp path and runs the tool there through /bin/sh. The
 * tool writes its state files in that folder, so runs on the same Printer see each other's
 * results. The launcher is found once for all instances. Run quotes each word, sets the working
 * folder and ATT_PRINTER_DIR to Folder, and returns standard output after the process exits.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace ATT.Tests
{
    /// <summary>
    /// A fresh stand-in state folder (printer and spooler), and ATT run on it as a user runs it:
    /// through stubs/att, with the folder as ATT_PRINTER_DIR and as the working folder.
    /// </summary>
    internal sealed class Printer
    {
        public const string InterfacePath = @"\\?\usb#vid_7e1e&pid_0701#W0001#{28d78fad-5a12-11d1-ae5b-0000f803a8c2}";

        /// <summary>
        /// Found once, when the class is first used. If it is missing, that first use throws, and
        /// so does every later one.
        /// </summary>
        private static readonly string Launcher = FindLauncher();

        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens, so folders from different tests
        /// never share a name.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "att-test-" + Guid.NewGuid().ToString("N"));

        public Printer(string interfaceList = "usbprint")
        {
            Directory.CreateDirectory(Folder);
            if (interfaceList != null)
            {
                // The file's name is the list kind, and its content is one interface path followed
                // by "\n".
                Write(interfaceList, InterfacePath + "\n");
            }
        }

        public void Write(string name, string text)
        {
            File.WriteAllText(Path.Combine(Folder, name), text);
        }

        public string Read(string name)
        {
            return File.ReadAllText(Path.Combine(Folder, name));
        }

        public string Run(params string[] words)
        {
            // Each word is quoted separately, so the script receives exactly one argument per
            // word.
            ProcessStartInfo start = new ProcessStartInfo("/bin/sh", "\"" + Launcher + "\" " + string.Join(" ", words.Select(word => "\"" + word + "\"")));
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.WorkingDirectory = Folder;
            start.EnvironmentVariables["ATT_PRINTER_DIR"] = Folder;
            using (Process process = Process.Start(start))
            {
                // Reads all of the output before waiting, so a full pipe cannot block the child
                // while the test waits for it to exit.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        private static string FindLauncher()
        {
            // Walks up from the test binaries' folder, and stops when Parent becomes null at the
            // root.
            for (DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
            {
                string launcher = Path.Combine(dir.FullName, "stubs", "att");
                if (File.Exists(launcher))
                {
                    return launcher;
                }
            }
            throw new FileNotFoundException("stubs/att not found above " + AppDomain.CurrentDomain.BaseDirectory);
        }
    }
}
