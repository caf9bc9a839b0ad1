using System;
using System.IO;
using System.Linq;
using LiveUpdateCOM;
using Xunit;

namespace LibraryTests.LiveUpdate
{
    /// <summary>
    /// L1-L4 through LiveUpdate, as its caller uses it: the update list, the live updater, the
    /// material library package, the licence file.
    /// </summary>
    public class LiveUpdateTests : UpdateServer
    {
        [Fact]
        public void CheckForLiveUpdates_ListsThePendingUpdates()
        {
            ServeUpdateList(Update(17, "samples.pgm", "New samples", DateTime.Now.AddDays(-2), DateTime.Now.AddDays(-2))
                + Update(18, "drivers.pgm", "New drivers", DateTime.Now.AddDays(-1), DateTime.Now.AddDays(-1)));
            string list = "";
            bool pending = false;

            // An empty result from CloseWhile means no message box opened while the check ran.
            Assert.Empty(MessageBoxes.CloseWhile(() => pending = new LiveUpdateCOM.LiveUpdate().CheckForLiveUpdates(ref list)));
            Assert.True(pending);
            // Descriptions are joined with two line breaks, so one blank line separates the
            // entries, in the order they appear in the list.
            Assert.Equal("New samples" + Environment.NewLine + Environment.NewLine + "New drivers", list);
        }

        [Fact]
        public void CheckForLiveUpdates_WithNothingPendingSaysSo()
        {
            ServeUpdateList(Update(17, "samples.pgm", "Old samples", DateTime.Now.AddYears(-2), DateTime.Now.AddYears(-2)));
            // The list is passed by ref, and the expected text keeps this prefix with the notice
            // appended after it, so the method adds to the caller's text rather than replacing it.
            string list = "Updates: ";
            // Starts true so the assertion proves that the call itself set it false.
            bool pending = true;

            MessageBoxes.CloseWhile(() => pending = new LiveUpdateCOM.LiveUpdate().CheckForLiveUpdates(ref list));
            Assert.False(pending);
            Assert.Equal("Updates: There are no pending updates, use the Special File tool to download special updates.", list);
        }

        [Fact]
        public void Updates_CountAsInstalledByIniFlagIniDateOrAgeBeforeTheProgramFile()
        {
            DateTime program = DateTime.Now.AddDays(-10);
            // Remember makes the test base delete the program file when the test ends.
            File.WriteAllText(Remember(Path.Combine(ProgramFolder, "belsano.exe")), "");
            File.SetLastWriteTime(Path.Combine(ProgramFolder, "belsano.exe"), program);
            // The program file is dated ten days back. Update 4 was created 25 hours before it and
            // update 5 only 23, so the age rule splits them. Update 6's file date lies a day after
            // the INI date stored for e.pgm, whereas b.pgm's INI date equals its file date.
            ServeUpdateList(Update(1, "", "No file", program, program)
                + Update(2, "a.pgm", "Flagged in the INI", program, program)
                + Update(3, "b.pgm", "Dated in the INI", program, program)
                + Update(4, "c.pgm", "Older than the program", program.AddHours(-25), program)
                + Update(5, "d.pgm", "Newer", program.AddHours(-23), program)
                + Update(6, "e.pgm", "Newer than its INI date", program, program.AddDays(1)));
            // The installed flag is keyed by the update number as text in section updates, while
            // the dates are keyed by file name.
            IniUtils.SetINIBoolean(CompanyUtils.iniFilePath, "updates", "2", true);
            IniUtils.SetINIDate(CompanyUtils.iniFilePath, "updates", "b.pgm", program);
            IniUtils.SetINIDate(CompanyUtils.iniFilePath, "updates", "e.pgm", program);
            var utils = new UpdateUtils();
            string list = "";

            MessageBoxes.CloseWhile(() => utils.CheckForLiveUpdates(ref list));
            // Update 1 has no file name and counts as installed, and only 5 and 6, the uninstalled
            // ones, reach the list text.
            Assert.Equal(new[] { "1 True", "2 True", "3 True", "4 True", "5 False", "6 False" }, utils.Updates.Select(u => u.UpdateNumber + " " + u.Installed));
            Assert.Equal("Newer" + Environment.NewLine + Environment.NewLine + "Newer than its INI date", list);
        }

        [Fact]
        public void DownloadLiveUpdater_LeavesTheCheckedPackageInTheTempFolder()
        {
            // The proxy's port may be a setting of its own.
            File.WriteAllLines(CompanyUtils.iniFilePath, new[] { "[Internet]", "proxyname=127.0.0.1", "proxyport=" + Environment.GetEnvironmentVariable("STUB_PORT") });
            // This test rewrites the INI so that the proxy name and port come from separate keys,
            // and the download must combine them; the package served is a zip with one entry.
            Serve("update.pgm", Zip("LiveUpdater.exe"));
            // The expected package is UPDATE.PGM in the shared temp folder, and Remember removes
            // it after the test.
            string package = Remember(Path.Combine(TempFolder, "UPDATE.PGM"));
            string path = null;

            Assert.Empty(MessageBoxes.CloseWhile(() => path = new LiveUpdateCOM.LiveUpdate().DownloadLiveUpdater()));
            Assert.Equal(package, path);
            Assert.True(FileUtils.IsZipFile(path));
            // The download alone puts nothing in the program folder.
            Assert.False(File.Exists(Path.Combine(ProgramFolder, "UPDATE.PGM")));
        }

        [Fact]
        public void Download_OfAPackageThatIsNotAZipIsRefusedAndDeleted()
        {
            // Four bytes that do not form a zip archive.
            Serve("update.pgm", new byte[] { 1, 2, 3, 4 });
            string path = null;

            var messages = MessageBoxes.CloseWhile(() => path = new LiveUpdateCOM.LiveUpdate().DownloadLiveUpdater());
            // On failure the method returns an empty string rather than null, and exactly one box
            // is shown.
            Assert.Equal("", path);
            Assert.StartsWith("Unable to download the current Live Update utility.", Assert.Single(messages));
            // The rejected package is deleted from the temp folder and never reaches the program
            // folder.
            Assert.False(File.Exists(Path.Combine(TempFolder, "UPDATE.PGM")));
            Assert.False(File.Exists(Path.Combine(ProgramFolder, "UPDATE.PGM")));

            // A file the server does not have fails the same way.
            Assert.False(new DownloadUtils().DownloadFile("missing.pgm", false, true));
        }

        [Fact]
        public void DownloadAndInstallMatLib_UnpacksThePackageIntoANewFolder()
        {
            // Two entries, one of them nested, so installing must also create the Languages
            // subfolder.
            Serve("matlib64.pgm", Zip("VelveVelMaterials.meb", "Languages/English.xml"));
            string package = Remember(Path.Combine(TempFolder, "matlib64.pgm"));
            // The destination sits under a fresh GUID folder that does not exist yet, so
            // InstallMatLib has to create the whole path.
            string dest = Remember(Path.Combine(Path.GetTempPath(), "matlib-" + Guid.NewGuid(), "Resources"));
            var liveUpdate = new LiveUpdateCOM.LiveUpdate();

            // DownloadMatLib returns the path of the package it left in the temp folder.
            Assert.Equal(package, liveUpdate.DownloadMatLib());
            Assert.True(liveUpdate.InstallMatLib(dest));
            // Zip writes each entry's name as its content, so reading the name back shows the
            // extracted bytes came from the package.
            Assert.Equal("VelveVelMaterials.meb", File.ReadAllText(Path.Combine(dest, "VelveVelMaterials.meb")));
            Assert.True(File.Exists(Path.Combine(dest, "Languages", "English.xml")));
            // The package itself is not copied into the destination.
            Assert.False(File.Exists(Path.Combine(dest, "matlib64.pgm")));

            // Without a downloaded package, installing downloads it first.
            File.Delete(package);
            // With both the package and the destination gone, the second install must download
            // again and recreate the folder.
            Directory.Delete(dest, true);
            Assert.True(liveUpdate.InstallMatLib(dest));
            Assert.True(File.Exists(Path.Combine(dest, "VelveVelMaterials.meb")));
        }

        [Fact]
        public void DownloadLicenseFile_WithoutALicenceFileFails()
        {
            // Starts true so a false value can only come from the call.
            bool downloaded = true;

            var messages = MessageBoxes.CloseWhile(() => downloaded = new LiveUpdateCOM.LiveUpdate().DownloadLicenseFile());
            Assert.False(downloaded);
            // The single box names program.lic in the application base directory.
            Assert.Equal(new[] { "Could not read License File from " + AppDomain.CurrentDomain.BaseDirectory + "program.lic" }, messages);
            // The company code stays zero and no licence file is written to the program folder.
            Assert.Equal(0, CompanyUtils.CompanyData.Code);
            Assert.False(File.Exists(Path.Combine(ProgramFolder, "program.lic")));
        }
    }
}
