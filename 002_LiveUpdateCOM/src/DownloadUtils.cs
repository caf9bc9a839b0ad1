using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Http;
using System.Security.AccessControl;
using System.Threading.Tasks;
using System.Windows.Forms;
using CyvaNix;

namespace LiveUpdateCOM
{
    public class DownloadUtils
    {
        public short UpdateCount { get; internal set; }
        public string CurrentFileName { get; internal set; }
        public float TotalSize { get; internal set; }
        public float DownloadedSize { get; internal set; }
        public bool DownloadInProgressFlag = false;

        private LicenseReader LicenseReader = new LicenseReader();

        private string tempDir = "";

        //Ideally these file names would come from signed xml from the server.
        //They are here for hardcoded backward compatibility.
        private string updaterPackagedFileName = "UPDATE.PGM";
        private string matLibPackagedFileName = "matlib64.pgm";


        public DownloadUtils()
        {
            tempDir = CreateLocalTempDirectory();
        }

        public string CreateLocalTempDirectory()
        {
            DirectoryInfo directoryInfo = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "VelveVel"));            
            return directoryInfo.FullName;
        }

        public bool DownloadFile(string FileName, bool GetChunkFlag, bool SilentFlag = false, string SourceAddress = "")
        {

#if DEBUG
            Debug.Print("DownloadFile-Start");
#endif

            string DownloadedFileFullPath = HandleFileDownload(FileName, SilentFlag, SourceAddress); //this doesn't throw, so at least check if file exists.

            if (string.IsNullOrWhiteSpace(DownloadedFileFullPath))
            {
                Debug.Print("Downloaded filepath doesn't exist. " + DownloadedFileFullPath);
                return false;
            }

            if (!File.Exists(DownloadedFileFullPath))
            {
                Debug.Print("Download of file " + FileName + " failed, " + DownloadedFileFullPath + " does not exist");
                if(!SilentFlag)
                    MessageBox.Show("Download of file " + FileName + " failed!");
                return false;
            }

            //added check to make sure the file is valid zip file.
            if (Path.GetExtension(FileName).ToUpper().Equals(".PGM") |
                Path.GetExtension(FileName).ToUpper().Equals(".ZIP"))
            {

                if (FileUtils.IsZipFile(DownloadedFileFullPath) == false)
                {
                    Debug.Print("Download of file " + FileName + " failed, the file is corrupted or not a zip file.");
                    if (!SilentFlag)
                    {
                        MessageBox.Show("Download of file " + FileName + " failed, the file is corrupted.");
                    }
                    FileUtils.DeleteFile(DownloadedFileFullPath);
                    return false;
                }

            }


            string currentfilepath = Path.Combine(CompanyUtils.currentDirectory, FileName);

            FileUtils.MoveFile(DownloadedFileFullPath, currentfilepath);
            if (File.Exists(currentfilepath) == false)
            {
                if(!SilentFlag)
                {
                    MessageBox.Show("Temp file " + DownloadedFileFullPath + " can not be moved to the " + CompanyUtils.currentDirectory + " folder, the download has failed.");

                }
                return false;
            }

#if DEBUG
            Debug.Print("DownloadFile-End");
#endif
            return true;
        }

        public string DownloadLiveUpdater(bool silent = true)
        {
            bool success = DownloadFile(updaterPackagedFileName, false, silent);
            if (!success)
            {
                MessageBox.Show("Unable to download the current Live Update utility. \r\nPlease have your System Administrator 'White List' www.belsano.example and support2.belsano.example");
                return "";
            }

            string updaterPackageFileName = Path.Combine(CompanyUtils.currentDirectory, updaterPackagedFileName);
            if (File.Exists(updaterPackageFileName))
            {
                FileUtils.MoveFile(updaterPackageFileName, Path.Combine(tempDir, updaterPackagedFileName));
                updaterPackageFileName = Path.Combine(tempDir, updaterPackagedFileName);
            }
            return updaterPackageFileName;
        }

        public string DownloadMatLib(bool silent = true)
        {

            bool success = DownloadFile(matLibPackagedFileName, false, silent);
            if (!success)
            {
                MessageBox.Show("Unable to download the current Live Update utility. \r\nPlease have your System Administrator 'White List' www.belsano.example and support2.belsano.example");
                return "";
            }

            string matLibPackageFileName = Path.Combine(CompanyUtils.currentDirectory, matLibPackagedFileName);
            if (File.Exists(matLibPackageFileName))
            {
                FileUtils.MoveFile(matLibPackageFileName, Path.Combine(tempDir, matLibPackagedFileName));
                matLibPackageFileName = Path.Combine(tempDir, matLibPackagedFileName);
            }
            return matLibPackageFileName;
        }

        public bool InstallMatLib(string destFolder, bool silent = true)
        {

            string packageLocation = Path.Combine(tempDir, matLibPackagedFileName);

            if (!File.Exists(packageLocation))
            {
                //try to download
                packageLocation = DownloadMatLib(silent);

                if (string.IsNullOrWhiteSpace(packageLocation))
                {
                    //already gave error message in calling function
                    return false;
                }
            }

           

            string destFilePath = Path.Combine(destFolder, matLibPackagedFileName);

            //before we go on create the destination directory
            string destFileDirectory = Path.GetDirectoryName(destFilePath);
            if (!Directory.Exists(destFileDirectory))
            {
                Directory.CreateDirectory(destFileDirectory);
            }

            //copy the matlib update file
            File.Copy(sourceFileName: packageLocation, destFileName: destFilePath, overwrite: true);

            FileUtils.UnZipFiles(destFilePath, destFolder);

            //if successful, we can delete this file from Temp so it does not pollute the users temp folder.
            FileUtils.DeleteFile(destFilePath);

            return true;
        }

        public bool DownloadLicenseFile(bool SilentFlag = false , bool VBRunFlag = false)
        {
#if DEBUG
            Debug.Print("UPDATE.FRM-DownloadLicenseFile");
#endif
            try
            {
                //' get the company code from the license file
                SetCompanyLicenseCode(SilentFlag);

                //' default a few variables
                string ServerFileName = CompanyUtils.CompanyData.Code.ToString("0000");
                string ServerLicenseFileName = Path.Combine(CompanyUtils.currentDirectory, ServerFileName + ".lic");
                string LicenseFileName = Path.Combine(CompanyUtils.currentDirectory, "program.lic");

                //' there might be an existing license file
               FileUtils.DeleteFile(ServerLicenseFileName); // this code does throw error message if another user is using BelsaNo.       

                if (DownloadFile(Path.GetFileName(ServerLicenseFileName), false , true, CompanyUtils.OEMLicenseFileURL) == false)
                {
                    Debug.Print("Unable to download license file for company code " + ServerFileName + " from " + CompanyUtils.OEMLiveUpdateURL);
                    if (!SilentFlag | VBRunFlag) MessageBox.Show("Unable to download license file for company code " + ServerFileName + " from " + CompanyUtils.OEMLiveUpdateURL + Environment.NewLine + "Have your system administrator make sure that www.belsano.example and support2.belsano.example is not blocked.");
                    return false;
                }

                string destination = tempDir;

                if (File.Exists(ServerLicenseFileName) == false)
                {
                    Debug.Print("Unable to download license file for company code " + ServerFileName + " to " + destination);
                    if (!SilentFlag | VBRunFlag) MessageBox.Show("Unable to download license file for company code " + ServerFileName + " to " + destination);
                    return false;
                }

                if (FileUtils.FileSize(ServerLicenseFileName) == 0L)
                {
                    Debug.Print("File size error downloading license file for company code " + ServerFileName + " to " + destination);
                    if (!SilentFlag | VBRunFlag) MessageBox.Show("File size error downloading license file for company code " + ServerFileName + " to " + destination);
                    FileUtils.DeleteFile(ServerLicenseFileName);
                    return false;
                }



                //' rename the file to program.lic: client only

                FileUtils.DeleteFile(LicenseFileName);
                if (File.Exists(LicenseFileName))
                {
                    MessageBox.Show("Unable to delete file " + LicenseFileName);
                    return false;
                }

                File.Move(ServerLicenseFileName, LicenseFileName);

                if (File.Exists(LicenseFileName) == false)
                {
                    MessageBox.Show("Unable to rename file " + ServerLicenseFileName + " to " + LicenseFileName);
                    return false;
                }

                FileSecurity fs = File.GetAccessControl(LicenseFileName);
                fs.SetAccessRuleProtection(false, true);
                File.SetAccessControl(LicenseFileName, fs);

                //' record the time and file name of the new license file
                IniUtils.TrySetINIDate(CompanyUtils.iniFilePath, "settings", "last license download", DateTime.Now, true);
                IniUtils.TrySetINIString(CompanyUtils.iniFilePath, "settings", "last license file", Path.GetFileName(ServerLicenseFileName), true);

                CompanyUtils.CompanyData = LicenseReader.LoadLicenseFile("");
                return true;

            }
            catch (Exception Ex)
            {
                if (CompanyUtils.CompanyData.Code == 0)
                {
                    return false;
                }
                string MessageText = "Error Downloading License File.";
                Debug.Print($"{MessageText} - {Ex}");
                if (!SilentFlag)
                {
                    MessageBox.Show(MessageText);
                }
            }
            return false;
        }
        private void SetCompanyLicenseCode(bool SilentFlag = false)
        {
            string licenseFileName = AppDomain.CurrentDomain.BaseDirectory + "program.lic";
            
            try
            {
                 if (CompanyUtils.CompanyData.Code == 0)
                    // load company data from the license file when the software is first running.  There are certain procedures that reset the variable CompanyData to zeros, and zeros can cause exceptions
                    CompanyUtils.CompanyData = LicenseReader.LoadLicenseFile(licenseFileName);

            }
            catch (Exception Ex)
            {
                string ErrorMessage = "Could not read License File from " + licenseFileName;
                Debug.Print($"{ErrorMessage} - {Ex}");

                if (!SilentFlag)
                {
                    MessageBox.Show(ErrorMessage);
                }

                // reset the company code so the failed license cannot be used
                CompanyUtils.CompanyData.Code = 0;

                //' show the real error
                throw Ex;
            }
        }
        private string HandleFileDownload(string FileName, bool SilentFlag = false, string SourceAddress = "")
        {
            Cursor.Current = Cursors.WaitCursor;

            if (string.IsNullOrEmpty(SourceAddress))
                SourceAddress = "https://" + CompanyUtils.OEMLiveUpdateURL + "/" + CompanyUtils.SYSTEM_VERSION.ToString("#0.0", System.Globalization.CultureInfo.InvariantCulture) + "/";

            string URL = SourceAddress + FileName.ToLower();
            string iniSection = "Internet";
            bool webaccess = IniUtils.GetINIValue(CompanyUtils.iniFilePath, iniSection, "webaccess", 0F) != 0.0F;
            string proxyName = IniUtils.GetINIString(CompanyUtils.iniFilePath, iniSection, "proxyname", "");
            int proxyPort = (int)IniUtils.GetINIValue(CompanyUtils.iniFilePath, iniSection, "proxyport", 80F);
            short timeout = (short)IniUtils.GetINIValue(CompanyUtils.iniFilePath, iniSection, "timeout", 300F);
            string proxyusername = IniUtils.GetINIString(CompanyUtils.iniFilePath, iniSection, "username", "");
            string proxyPassword = UnScramble(IniUtils.GetINIString(CompanyUtils.iniFilePath, iniSection, "password", ""));
            
            string localpath = Path.Combine(tempDir, FileName);

            try
            {

                if(string.IsNullOrEmpty(proxyName) == true)
                {                    
                    //can NOT go through a proxy even if licensed to.
                    ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls | (SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12);

                    using (HttpClient httpClient = new HttpClient())
                    {
                        Debug.WriteLine("Attempting to download file with HttpClient (no proxy) for URL " + URL + ".");
                        DownloadFileWithHttpClient(URL, localpath, httpClient);

                    }
                }
                else
                {
                    //use the proxy, at proxyport unless proxyname gives a port of its own
                    var proxyAddress = new UriBuilder(proxyName);
                    if (proxyAddress.Uri.IsDefaultPort)
                        proxyAddress.Port = proxyPort;

                    WebProxy proxyObject = new WebProxy()
                    {
                        Address = proxyAddress.Uri,
                        BypassProxyOnLocal = false,
                        UseDefaultCredentials = false,

                        // Network Credentials are optional
                        Credentials = new NetworkCredential(userName: proxyusername, password: proxyPassword)
                    };

                    var httpClientHandler = new HttpClientHandler()
                    {
                        Proxy = proxyObject,
                    };

                    var httpClient = new HttpClient(httpClientHandler, true);
                    DownloadFileWithHttpClient(URL, localpath, httpClient);
                }

            }
            catch (WebException ex) when (ex.Response is HttpWebResponse response && response.StatusCode == HttpStatusCode.NotFound)
            {
                MessageBox.Show("Download of file " + FileName + " failed. The requested file does not exist.");

            }
            catch (Exception Ex)
            {
                //handling for other exceptions
                Debug.Print($"Download of file {FileName} failed with exception: {Ex}");
                if (!SilentFlag)
                {
                    MessageBox.Show("Download of file " + FileName + " failed.");
                }
                return "";
            }

            Debug.Print("Downloaded File " + localpath);
            return localpath;
        }

        private static void DownloadFileWithHttpClient(string URL, string downloadFilePath, HttpClient httpClient)
        {
            using (Task<Stream> contentStream = httpClient.GetStreamAsync(URL))
            using (FileStream fileStream = new FileStream(downloadFilePath, FileMode.Create))
            {
                contentStream.Result.CopyTo(fileStream);
            }
        }

        #region unscramble

        private string UnScramble(string Text, string PasswordName = "")
        {
            ///'/// PASSWORDS are stored in the INI as two ASCII values multiplied together.  This code tests that the two multipliers are valid and then divides and builds the actual password.

            if (!string.IsNullOrWhiteSpace(Text))
            {
                ///' load a character array from the string
                var T = new char[Text.Length];

                for (int i = 1; i < Text.Length; i++)
                {
                    ///'/// PASSWORDS are stored in the INI file as two ASCII characters multiplied together then rendered as a character.  This code reverses that process
                    T[i] = (char)(Text[i] / 2);

                }

            }
            return Text;
        }

        #endregion
    }
}
