/*
 * Exercises special files and the recording of installed updates on an UpdateUtils whose list
 * comes from a served update.xml. LoadUpdateList serves three updates and two special files and
 * runs CheckForLiveUpdates, so the later calls work on a loaded list. Two of the updates share
 * samples.pgm with different file dates, which lets the recording test show that the later date
 * wins. InstallUpdateFile is static and works from a package file alone.
 */
using System;
using System.IO;
using System.Linq;
using LiveUpdateCOM;
using Xunit;

namespace LibraryTests.LiveUpdate
{
    /// <summary>
    /// L6: special files and installed updates.
    /// </summary>
    public class SpecialFileTests : UpdateServer
    {
        /// <summary>
        /// File dates written into the served list; FirstDate also matches the FILEDATE text given
        /// for posts.zip.
        /// </summary>
        private static readonly DateTime FirstDate = new DateTime(2026, 11, 2, 9, 30, 0);
        private static readonly DateTime SecondDate = new DateTime(2026, 11, 20, 16, 45, 0);

        private UpdateUtils LoadUpdateList()
        {
            // Updates 17 and 18 name the same file and 19 names posts.zip; the second string
            // becomes the FileList of special files.
            ServeUpdateList(Update(17, "samples.pgm", "Samples", DateTime.Now, FirstDate)
                + Update(18, "samples.pgm", "More samples", DateTime.Now, SecondDate)
                + Update(19, "posts.zip", "Posts", DateTime.Now, SecondDate),
                "<File NAME=\"posts.zip\" SIZE=\"2048\" FILEDATE=\"2026-11-02 09:30:00\" /><File NAME=\"Fanuc.zip\" SIZE=\"512\" FILEDATE=\"2026-11-20 16:45:00\" />");
            var utils = new UpdateUtils();
            string list = "";
            // Message boxes are closed so loading cannot block, and the list text is not checked
            // here.
            MessageBoxes.CloseWhile(() => utils.CheckForLiveUpdates(ref list));
            return utils;
        }

        [Fact]
        public void SpecialFiles_SizeDateAndDownload()
        {
            UpdateUtils utils = LoadUpdateList();

            // Names match regardless of case, so POSTS.ZIP finds posts.zip and fanuc.zip finds
            // Fanuc.zip, while an unlisted name gives 0.
            Assert.Equal(2048F, utils.GetSpecialFileSize("POSTS.ZIP"));
            Assert.Equal(FirstDate, utils.GetSpecialFileDate("posts.zip"));
            Assert.Equal(512F, utils.GetSpecialFileSize("fanuc.zip"));
            Assert.Equal(0F, utils.GetSpecialFileSize("other.zip"));

            Serve("posts.zip", Zip("posts/fanuc.pst"));
            // Remember deletes the downloaded copy from the program folder after the test.
            Remember(Path.Combine(ProgramFolder, "posts.zip"));
            Assert.True(utils.DownloadSpecialFile("posts.zip"));
            Assert.True(FileUtils.IsZipFile(Path.Combine(ProgramFolder, "posts.zip")));
            // Downloading posts.zip marks update 19, the one naming that file, as installed and
            // leaves the samples updates alone.
            Assert.Equal(new[] { "17 False", "18 False", "19 True" }, utils.Updates.Select(u => u.UpdateNumber + " " + u.Installed));

            bool downloaded = true;
            // Fanuc.zip is listed but not served, so the download shows one box and returns false.
            Assert.Equal(new[] { "Download of file Fanuc.zip failed." }, MessageBoxes.CloseWhile(() => downloaded = utils.DownloadSpecialFile("Fanuc.zip")));
            Assert.False(downloaded);
        }

        [Fact]
        public void RecordAllUpdatesForFileName_DatesTheFileAndMarksItsUpdatesInstalled()
        {
            UpdateUtils utils = LoadUpdateList();
            string samples = Remember(Path.Combine(ProgramFolder, "samples.pgm"));
            File.WriteAllBytes(samples, Zip("samples/part.est"));

            utils.RecordAllUpdatesForFileName("samples.pgm");

            // Of the two samples.pgm updates, the later file date, SecondDate from update 18, is
            // stamped on the file and stored in the INI. Both 17 and 18 are flagged, and 19, which
            // names another file, is not.
            Assert.Equal(SecondDate, File.GetLastWriteTime(samples));
            Assert.Equal(SecondDate, IniUtils.GetINIDate(CompanyUtils.iniFilePath, "updates", "samples.pgm"));
            Assert.True(IniUtils.GetINIBoolean(CompanyUtils.iniFilePath, "updates", "17", false));
            Assert.True(IniUtils.GetINIBoolean(CompanyUtils.iniFilePath, "updates", "18", false));
            Assert.False(IniUtils.GetINIBoolean(CompanyUtils.iniFilePath, "updates", "19", false));
            // GetFileVersion formats the file's write time as yyMMdd, and a missing file gives an
            // empty string.
            Assert.Equal("261120", utils.GetFileVersion(samples));
            Assert.Equal("", utils.GetFileVersion(Path.Combine(ProgramFolder, "missing.pgm")));
        }

        [Fact]
        public void InstallUpdateFile_ReplacesTheFolderOfItsPackageAndRecordsIt()
        {
            foreach (string folder in new[] { "samples", "drivers", "client" })
            {
                // Each folder starts with old.txt, and its package is named after the folder in
                // upper case and holds folder/new.txt.
                Directory.CreateDirectory(Remember(Path.Combine(ProgramFolder, folder)));
                File.WriteAllText(Path.Combine(ProgramFolder, folder, "old.txt"), "old");
                string package = Path.Combine(ProgramFolder, folder.ToUpper() + ".PGM");
                File.WriteAllBytes(package, Zip(folder + "/new.txt"));
                // The package's write time is what InstallUpdateFile stores as the INI date under
                // the package name.
                File.SetLastWriteTime(package, FirstDate);

                UpdateUtils.InstallUpdateFile(package);

                // Only new.txt remains, so the folder was emptied before extracting rather than
                // merged with the package.
                Assert.Equal(new[] { Path.Combine(ProgramFolder, folder, "new.txt") }, Directory.GetFiles(Path.Combine(ProgramFolder, folder)));
                Assert.False(File.Exists(package));
                Assert.Equal(FirstDate, IniUtils.GetINIDate(CompanyUtils.iniFilePath, "updates", folder.ToUpper() + ".PGM"));
            }

            string broken = Remember(Path.Combine(ProgramFolder, "broken.pgm"));
            File.WriteAllText(broken, "not a zip");
            // A package that is not a zip shows one box naming its full path and is left in place.
            Assert.Equal(new[] { "The installation of file " + broken + " failed." }, MessageBoxes.CloseWhile(() => UpdateUtils.InstallUpdateFile(broken)));
            Assert.True(File.Exists(broken));
        }
    }
}
