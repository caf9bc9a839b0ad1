using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using LiveUpdateCOM;

namespace LibraryTests.LiveUpdate
{
    /// <summary>
    /// The files of the stand-in for the maker's servers, which scripts/test.sh starts on the folder
    /// STUB_ROOT at the port STUB_PORT, and the program.ini beside live update that points at it.
    /// Each test writes the files it serves and everything is removed afterwards.
    /// </summary>
    public abstract class UpdateServer : IDisposable
    {
        protected static readonly string ProgramFolder = CompanyUtils.currentDirectory;
        protected static readonly string TempFolder = Path.Combine(Path.GetTempPath(), "VelveVel");

        private readonly string served = Environment.GetEnvironmentVariable("STUB_ROOT")
            ?? throw new InvalidOperationException("STUB_ROOT is not set: run the tests with scripts/test.sh, which starts the stand-in.");
        private readonly List<string> made = new List<string>();

        protected UpdateServer()
        {
            string port = Environment.GetEnvironmentVariable("STUB_PORT");
            File.WriteAllLines(CompanyUtils.iniFilePath, new[] { "[Internet]", "proxyname=http://127.0.0.1:" + port });
            Remember(CompanyUtils.iniFilePath);
        }

        /// <summary>
        /// Deletes the file or folder when the test ends.
        /// </summary>
        protected string Remember(string path)
        {
            made.Add(path);
            return path;
        }

        protected string Serve(string fileName, byte[] content)
        {
            File.WriteAllBytes(Path.Combine(served, fileName), content);
            return Remember(Path.Combine(served, fileName));
        }

        /// <summary>
        /// An update.xml of this program's version with the given updates and special files.
        /// </summary>
        protected void ServeUpdateList(string updates, string files = "")
        {
            Serve("update.xml", System.Text.Encoding.UTF8.GetBytes("<MSEXML><UpdateInfo><Version>" + CompanyUtils.SYSTEM_VERSION
                + "</Version></UpdateInfo><UpdateList>" + updates + "</UpdateList><FileList>" + files + "</FileList></MSEXML>"));
            Remember(Path.Combine(ProgramFolder, "update.xml"));
        }

        protected static string Update(int number, string fileName, string description, DateTime created, DateTime fileDate, int size = 1000)
        {
            return string.Format("<Update NAME=\"{1}\" DESCRIPTION=\"{2}\" FILENAME=\"{1}\" UPDATENUM=\"{0}\" WCID=\"0\" SIZE=\"{3}\" NOTIFY=\"true\" DATE=\"{4:yyyy-MM-dd HH:mm:ss}\" FILEDATE=\"{5:yyyy-MM-dd HH:mm:ss}\" />",
                number, fileName, description, size, created, fileDate);
        }

        /// <summary>
        /// A zip package holding the named files, each with its name as content.
        /// </summary>
        protected static byte[] Zip(params string[] entries)
        {
            using (var buffer = new MemoryStream())
            {
                using (var zip = new ZipArchive(buffer, ZipArchiveMode.Create, true))
                {
                    foreach (string entry in entries)
                    {
                        using (var writer = new StreamWriter(zip.CreateEntry(entry).Open()))
                        {
                            writer.Write(entry);
                        }
                    }
                }
                return buffer.ToArray();
            }
        }

        public virtual void Dispose()
        {
            foreach (string path in made)
            {
                if (Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                }
                File.Delete(path);
            }
        }
    }

    /// <summary>
    /// Closes every message box that opens while an action runs and records its text, so that a
    /// test under Xvfb does not wait for a click.
    /// </summary>
    internal static class MessageBoxes
    {
        public static List<string> CloseWhile(Action action)
        {
            var texts = new List<string>();
            using (var timer = new Timer { Interval = 100 })
            {
                timer.Tick += (sender, e) =>
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                    {
                        // Mono's message box draws its text, which it keeps in msgbox_text.
                        FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                        texts.Add(text != null ? (string)text.GetValue(form) : form.Text);
                        form.Close();
                    }
                };
                timer.Start();
                action();
            }
            return texts;
        }
    }
}
