/*
 * Holds process-wide company, licence and version data for the update library and answers
 * licence-expiry questions from it. Static field initializers run in textual order before the
 * static constructor, which then fills the OEM contact fields in the shared CompanyData. The
 * download code later replaces CompanyData wholesale with the result of reading the licence file.
 * ExpirationWarning reads that data and, when it reports expiry, deletes pending packages from the
 * program folder. Any access to a static member triggers this initialization first.
 */
using System;
using System.IO;
using System.Windows.Forms;
using CyvaNix;
using System.Reflection;

namespace LiveUpdateCOM
{
    public class CompanyUtils
    {
        #region Statics
        /// <summary>
        /// Shared mutable state: DownloadUtils reassigns this whole object after a licence
        /// download, so the OEM fields set below survive only if the loader fills them too.
        /// </summary>
        public static CompanyDataType CompanyData = new CompanyDataType();

        private static Version VERSION = typeof(CompanyUtils).Assembly.GetName().Version;

        /// <summary>
        /// Major and minor joined with a dot and parsed with invariant culture, so assembly version
        /// 3.2.x.x gives 3.2 regardless of the machine's decimal separator.
        /// </summary>
        public static double SYSTEM_VERSION { get; private set; } = double.Parse(VERSION.Major.ToString() + "." + VERSION.Minor.ToString(), System.Globalization.CultureInfo.InvariantCulture);

        public const string SYSTEM_NAME = "VelveVel";


        public const string vbQuote = "\"";
        public const string vbComma = ",";
        public const string vbSingleQuote = "'";

        static CompanyUtils()
        {
            // Runs after the field initializers above, so CompanyData already exists when its
            // fields are written.
            InitializeOEMCompanyInfo();
        }

        // data necessary for unlicenced applications
        internal static void InitializeOEMCompanyInfo()
        {
            CompanyData.OEMCompanyName = "VelveVel Systems, Inc.";
            CompanyData.OEMPhone = "555-555-0100";
            CompanyData.OEMFax = "555-555-0101";
            CompanyData.OEMSupportEmail = "support@belsano.example";
            CompanyData.OEMSalesEmail = "sales@belsano.example";
        }
        /// <summary>
        /// The folder of this library's own assembly, not of the host process; downloads, the ini
        /// file and the licence file all resolve against it.
        /// </summary>
        public static string currentDirectory = FileUtils.ProgramDirectory();
        /// <summary>
        /// Must stay below currentDirectory, because static initializers run top to bottom and an
        /// earlier position would combine with null.
        /// </summary>
        public static string iniFilePath = Path.Combine(currentDirectory, "program.ini");
       
        // this code value must correspond with the 'Code=' tag in 'program.lic'
        public const short VelveVelCompanyCode = 1;

        #endregion
        #region Constants

        public const string OEMHomePage = "www.belsano.example";
        public const string OEMStatsURL = "support.belsano.example";
        public const string OEMLiveUpdateURL = "support2.belsano.example";
        public const string OEMLicenseFileURL = "https://support.belsano.example/licensefiles/";

        /// <summary>
        /// Negative sentinel for no key found; the positive codes are distinct identifiers, not
        /// flags to combine.
        /// </summary>
        public const short KEYTYPE_NOTFOUND = -1;
        public const short KEYTYPE_CLIENT = 1;
        public const short KEYTYPE_NETINEL = 3;
        public const short KEYTYPE_TEMPORARY = 4;
        public const short KEYTYPE_CLOUD = 5;
        public const short KEYTYPE_SUPERPRO = 100;
        public const short KEYTYPE_SUPERPRONET = 102;
        public const short KEYTYPE_ACTIVATOR = 104;
        #endregion


        /// <summary>
        /// A missing key yields the empty default, and any exception stops the reads part way,
        /// leaving the earlier fields updated and the later ones unchanged.
        /// </summary>
        public static void LoadCompanyInfoFromIni()
        {
            try
            {
                CompanyData.Name = IniUtils.GetINIString(iniFilePath, "company", "CompanyName", "");
                CompanyData.Address1 = IniUtils.GetINIString(iniFilePath, "company", "Address1", "");
                CompanyData.Address2 = IniUtils.GetINIString(iniFilePath, "company", "Address2", "");
                CompanyData.City = IniUtils.GetINIString(iniFilePath, "company", "City", "");
                CompanyData.State = IniUtils.GetINIString(iniFilePath, "company", "State", "");
                CompanyData.Zip = IniUtils.GetINIString(iniFilePath, "company", "Zip", "");
            }
            catch (Exception)
            {
            }
        }

        public static bool VelveVelExists()
        {
            return File.Exists(Path.Combine(currentDirectory, "belsano.exe"));
        }

        internal static bool ExpirationWarning()
        {
            var x = "";

            // The maintenance date is checked first and wins; the system expiry string is
            // consulted only when maintenance is still current.
            if (DateTime.Now >= CompanyData.MaintenanceExpirationDate)
            {
                x = "Your VelveVel licensing has expired.";
            }
            else if (DateTime.TryParse(CompanyData.SystemExpirationDate, out var dateEx))
            {
                if (DateTime.Now >= dateEx)
                {
                    x = "Your VelveVel license has expired.";
                }
            }

            // An unparsable or empty SystemExpirationDate leaves the message empty, so it counts
            // as not expired.
            if (string.IsNullOrWhiteSpace(x))
            {
                return false;
            }

            // insure no *.PGM files left in the program directory
            foreach (string pgmFile in Directory.GetFiles(currentDirectory, "*.PGM"))
            {
                FileUtils.DeleteFile(pgmFile);
            }

            x += Environment.NewLine + "Updates cannot be installed.";
            x += Environment.NewLine + "Contact VelveVel to renew your license.";
            x += Environment.NewLine + "Company code=" + CompanyData.Code.ToString();
            x += Environment.NewLine + "Company name=" + CompanyData.RegisteredName;

            MessageBox.Show(x);

            return true;
        }
        private static bool DoneFlag = false;
        /// <summary>
        /// Returns true on every path; for the matching company code it only records, once per
        /// process, that the check has run.
        /// </summary>
        internal static bool CheckForDownloadPassword()
        {
            bool returnValue = true;
            if (!(CompanyData.Code == VelveVelCompanyCode))
            {
                return returnValue;
            }

            // did we already run the code once - don't do it again
            if (DoneFlag == true)
            {
                return returnValue;
            }

            DoneFlag = true;



            return returnValue;
        }
    }
}
