/*
 * Provides static file helpers that report failures through return values or message boxes instead
 * of exceptions. Paths are anchored on the executing assembly's folder. Delete and move ask the
 * user for help on failure and then continue, so callers re-check file existence afterwards. The
 * zip helpers open the archive through System.IO.Compression to validate or extract it.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Windows.Forms;

namespace LiveUpdateCOM
{
    public class FileUtils
    {
        public static string ProgramPathLocation()
        {
            // Location of this library's assembly, which can differ from the host executable when
            // loaded through COM.
            return Assembly.GetExecutingAssembly().Location;
        }

        public static string ProgramDirectory()
        {
            return Path.GetDirectoryName(ProgramPathLocation());
        }     

        /// <summary>
        /// Depth-first search: files matching in path itself win, then each subdirectory is
        /// searched in the order the file system returns it.
        /// </summary>
        public static string FindFirstFile(string path, string searchPattern)
        {
            string[] sourceFilesFound;
            try
            {
                sourceFilesFound = Directory.GetFiles(path, searchPattern, SearchOption.TopDirectoryOnly);
                 
            }
            catch (Exception)
            {
                // An unreadable starting folder ends the search with an empty string rather than
                // an exception.
                return string.Empty;
            }
            if (sourceFilesFound.Length > 0)
            {
                return sourceFilesFound[0];
            }

            string[] subdirectories;
            try
            {
                subdirectories = Directory.GetDirectories(path);
            }
            catch (Exception)
            {
                // A subdirectory whose children can't be listed returns empty here, and the
                // caller's loop simply moves on to the next sibling.
                return string.Empty;
            }
            foreach (var d in subdirectories)
            {
                string fileFound = FindFirstFile(d, searchPattern);
                if (!string.IsNullOrWhiteSpace(fileFound))
                {
                    return fileFound;
                }
            }

            return string.Empty;

            
        }
        

        #region Basic File Operations

        /// <summary>
        /// A missing file is a no-op. A failed delete blocks on a message box and returns normally,
        /// so the file may still exist afterwards.
        /// </summary>
        public static void DeleteFile(string FileName)
        {
            try
            {
                if (File.Exists(FileName))
                {
                    File.Delete(FileName);
                }
            }
            catch (Exception )
            {
                MessageBox.Show("Unable to delete file " + FileName + ", use Windows Explorer to delete this file and click OK to continue.");
            }

        }

        public static long FileSize(string FileName)
        {
            try

            {
                return new FileInfo(FileName).Length;

            }

            catch (Exception)
            {
                // Zero covers both an empty file and an unreadable or missing one; callers treat
                // either as a failed download.
                return 0L;
            }

        }

        /// <summary>
        /// The target is deleted first because File.Move fails when the destination already exists.
        /// </summary>
        public static bool MoveFile(string Source, string Dest)
        {
            // delete target
            DeleteFile(Dest);

            // file.move
            try
            {
                File.Move(Source, Dest);
            }
            catch (Exception)
            {
                string message = "Unable to move file " + Source + " to " + Dest + Environment.NewLine;
                message = message + "Other users may be using the software or you may not have the required network permissions." + Environment.NewLine;
                message = message + "Use Windows Explorer to move this file." + Environment.NewLine;

                MessageBox.Show(message);
                return false;
            }

            // verify move
            if (File.Exists(Source) | !File.Exists(Dest))
            {
                MessageBox.Show("Unable to move file " + Source + " to " + Dest);

                return false;
            }

            return true;
        }

        #endregion

        public static bool WriteAccessCheck(string dirPath, bool throwIfFails = false)
        {
            try
            {
                // Random name with DeleteOnClose, so the probe leaves nothing behind even when it
                // succeeds.
                using (File.Create(Path.Combine(dirPath, Path.GetRandomFileName()), 1, FileOptions.DeleteOnClose))
                { }
                return true;
            }
            catch
            {
                if (throwIfFails)
                    throw;
                else
                    return false;
            }
        }

        public static bool UnZipFiles(string ZipFilePath, string destinationPath)
        {
        

        try
            {
                using(ZipArchive archive = System.IO.Compression.ZipFile.OpenRead(ZipFilePath))
                {
                    // Extraction throws if an entry's file already exists in the destination,
                    // which turns into a false result.
                    archive.ExtractToDirectory(destinationPath);
                    return true;
                }
                
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool IsZipFile(string fileName)
        {
            try
            {
                // Opening reads the archive's central directory, so a truncated or non-zip
                // download fails here without extracting anything.
                using(ZipArchive archive = System.IO.Compression.ZipFile.OpenRead(fileName))
                {

                }
                return true;
            }catch(Exception)
            {
                return false;
            }
        }
    }

}
