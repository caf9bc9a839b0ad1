/*
 * Converts loosely typed values, such as database fields that may hold DBNull, into integers,
 * floats, booleans, text and dates, falling back to zero, false, empty text or a zero date when a
 * value is DBNull or will not parse. It also draws random even or odd numbers and printable
 * characters from one shared generator. The parity checks read a value's text through Val, which
 * keeps only its digits. File helpers delete one file or every file matching a pattern, and print
 * failures to the console instead of throwing. COM-visible declarations describe company and
 * license data and a reader that loads it.
 */
using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

namespace CyvaNix
{
    internal static class vbUpdates
    {
        /// <summary>
        /// Deletes every run of non-digit characters, so signs, decimal points and spaces go too:
        /// "-2.5" becomes "25" and "abc" becomes an empty string. A null input throws when ToString
        /// is called.
        /// </summary>
        public static string Val(object input)
        {
            return Regex.Replace(input.ToString(), "[^\\d]+", String.Empty);
        }
    }

    /// <summary>
    /// With ClassInterfaceType.None, no automatic class interface is generated for COM, and the
    /// fixed Guid keeps the class's registered identity the same across builds.
    /// </summary>
    [Guid("9430E69D-9248-47D5-AC76-AC60A5AF35C8")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public static class Utils
    {
        /// <summary>
        /// The upper bound 127 is exclusive in Random.Next, so codes run from 32 to 126: true gives
        /// an even code such as 32 (space) or 126 ('~'), and false gives an odd one such as 33
        /// ('!') or 125 ('}').
        /// </summary>
        public static string ControlCharacter(bool Check)
        {
            if (Check)
            {
                Int16 low = (short)(32);
                Int16 high = (short)(127);
                string EvenOdd = "even";
                return ((char)GetRandomNumber(ref low, ref high, ref EvenOdd)).ToString();
            }
            else
            {
                Int16 low = (short)(32);
                Int16 high = (short)(127);
                string EvenOdd = "odd";
                return ((char)GetRandomNumber(ref low, ref high, ref EvenOdd)).ToString();
            }
        }

        /// <summary>
        /// One generator for every call, so calls made close together do not repeat a sequence.
        /// </summary>
        private static readonly Random rand = new Random();

        /// <summary>
        /// Redraws until the number's parity matches EvenOdd; low is inclusive, high is exclusive,
        /// and neither ref argument is changed. With EvenOdd null or empty, both sides of the test
        /// are "", so the first draw is returned; otherwise EvenOdd must be exactly "even" or "odd"
        /// in lower case to match the computed label.
        /// </summary>
        public static Int16 GetRandomNumber(ref Int16 low, ref Int16 high, [Optional, DefaultParameterValue("")] ref string EvenOdd)
        {
            Int16 number;
            do
            {
                number = (Int16)rand.Next(low, high);
            }
            while ((String.IsNullOrEmpty(EvenOdd) ? "" : (IsEven(number) ? "even" : "odd")) != (EvenOdd ?? ""));

            return number;
        }

        /// <summary>
        /// With vbUpdate true, the text first passes through Val, so 12.5 is read as 125 and called
        /// odd, and text with no digits makes float.Parse throw. With false, the whole text is
        /// parsed in the current culture, so 2.5 leaves remainder 0.5 and is not even. A float
        /// cannot hold integers above 16777216 exactly: "16777217" rounds to 16777216 and is
        /// reported even.
        /// </summary>
        public static bool IsEven(object x, bool vbUpdate = true)
        {
            if (vbUpdate)
            {
                return (float.Parse(vbUpdates.Val(x)) % 2) == 0;
            }
            else
            {
                return (float.Parse(x.ToString()) % 2) == 0;
            }
        }

        /// <summary>
        /// Goes through the digit-stripping path, so text with no digits throws here as well
        /// instead of returning true.
        /// </summary>
        public static bool IsOdd(object x)
            { return !Utils.IsEven(x); }

        /// <summary>
        /// File.Delete does not fail when the file is simply absent. Other errors, such as denied
        /// access or a bad path, are printed and swallowed, so the caller cannot tell whether the
        /// delete happened.
        /// </summary>
        public static void DeleteFile(string filename)
        {
            try
            {
                System.IO.File.Delete(filename);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("Failed to delete file: {0}", ex);
            }
        }

        public static void DeleteFileOfType(string path, string searchPattern)
        {
            // GetFiles is called without a SearchOption, so only the top directory is searched; a
            // missing directory or an invalid pattern lands in the catch below and deletes
            // nothing.
            try
            {
                // The second argument is a wildcard pattern such as "*.lic".
                string[] fileList = System.IO.Directory.GetFiles(path, searchPattern);
                // Each file is deleted on its own, so one that fails leaves the others to go.
                foreach (string file in fileList)
                {
                    DeleteFile(file);
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("Failed to delete file: {0}", ex);
            }
        }

        /// <summary>
        /// DBNull and any text int.TryParse rejects both give 0, so "12.7" or "abc" yield 0 while
        /// "-12" yields -12. A null reference is not DBNull.Value, so it reaches ToString and
        /// throws.
        /// </summary>
        public static Int32 NulInteger(object x)
        {
            if (System.DBNull.Value.Equals(x))
            {
                return 0;
            }

            int.TryParse(x.ToString(), out var rv);
            return rv;
        }

        public static float NulFloat(object x)
        {
            if (System.DBNull.Value.Equals(x))
            {
                return 0F;
            }

            // Read with a '.' decimal point whatever the culture, so "-2.5" yields -2.5. When
            // nothing parses, TryParse leaves rv at 0.
            float.TryParse(Convert.ToString(x, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out var rv);
            return rv;
        }

        /// <summary>
        /// bool.TryParse accepts only "true" or "false" in any letter case, with surrounding spaces
        /// allowed, so "1", "yes" and DBNull all give false.
        /// </summary>
        public static bool NulBoolean(object x)
        {
            if (System.DBNull.Value.Equals(x))
            {
                return false;
            }

            bool.TryParse(x.ToString(), out var rv);
            return rv;
        }

        /// <summary>
        /// Returns the text without parsing it; DBNull becomes String.Empty, while null still
        /// throws at ToString.
        /// </summary>
        public static string NulText(Object x)
        {
            if (System.DBNull.Value.Equals(x))
            {
                return String.Empty;
            }

            return x.ToString();
        }

        /// <summary>
        /// Checks for null itself, unlike the helpers above. Null, DBNull (whose text is empty) and
        /// any text the current culture cannot read as a date all return zero ticks, the same value
        /// as DateTime.MinValue.
        /// </summary>
        public static DateTime NulDate(Object x)
        {
            DateTime newDate;
            if (x != null && DateTime.TryParse(x.ToString(), out newDate))
            {
                return newDate;
            }

            return new DateTime(0);
        }
        /// <summary>
        /// BitConverter yields four bytes in machine order, and UTF-16 decoding pairs them into two
        /// chars, of which only the first is kept. On a little-endian machine that char is the low
        /// 16 bits: 65 gives bytes 41 00 00 00 and so 'A', while 0x1F641 keeps only 0xF641.
        /// </summary>
        public static char Int32ToUnicode(int value)
        {
            String unicodeString = Encoding.Unicode.GetString(BitConverter.GetBytes(value));
            return unicodeString[0];
        }
    }

    /// <summary>
    /// COM clients see JetDatabaseType and SQLDatabaseType as the integers 0 and 1, so callers that
    /// pass those numbers depend on them staying fixed.
    /// </summary>
    [Guid("552AD64B-67AA-4688-B517-7E98313CFF55"), ComVisible(true)]
    public enum E_DatabaseType : int
    {
        JetDatabaseType = 0,
        SQLDatabaseType = 1,
    }

    /// <summary>
    /// As a dual interface, its members can be called through the vtable or by name through
    /// IDispatch. Initialize is its only method; every other member is a get/set property.
    /// </summary>
    [Guid("9C9D9F6B-A24F-49E4-8662-71F70E42E477"), InterfaceType(ComInterfaceType.InterfaceIsDual), ComVisible(true)]
    public interface ICompanyDataType
    {
        bool LicenseFileVersionSet { get; set; }
        Int16 LicenseFileVersion { get; set; }
        bool PerpetualLicense { get; set; }
        Int32 MaintenanceValue { get; set; }
        Int32 MaintenanceAmount { get; set; }
        DateTime LicenseFileDate { get; set; }
        Int16 Code { get; set; }
        string Name { get; set; }
        string ScCompanyId { get; set; }
        string ScUserId { get; set; }
        string RegisteredName { get; set; }
        string Address1 { get; set; }
        string Address2 { get; set; }
        string City { get; set; }
        string State { get; set; }
        string Zip { get; set; }
        string Phone { get; set; }
        string Fax { get; set; }
        Int16 SystemMode { get; set; }
        DateTime MaintenanceExpirationDate { get; set; }
        float LicensedVersion { get; set; }
        string SystemExpirationDate { get; set; }
        bool KeylessRegistrationFlag { get; set; }
        Int16 EngineeringUsers { get; set; }
        Int16 AdministrativeUsers { get; set; }
        Int16 AFRUsers { get; set; }
        bool AFR3d { get; set; }
        bool AFR2d { get; set; }
        bool EstimateAnalysis { get; set; }
        string SystemType { get; set; }
        short KeyType { get; set; }
        string KeyName { get; set; }
        short DetectedKeyType { get; set; }
        string DetectedKeyName { get; set; }
        string DetectedKeyAbbr { get; set; }
        string DetectedKeyNumber { get; set; }
        string SystemName { get; set; }
        string SystemAbbr { get; set; }
        bool Export { get; set; }
        bool ReportWriter { get; set; }
        bool BOM { get; set; }
        bool ToolLibrary { get; set; }
        bool[] Interfaces { get; set; }
        bool[] WC { get; set; }
        String OEMCompanyName { get; set; }
        string OEMPhone { get; set; }
        string OEMFax { get; set; }
        string OEMSupportEmail { get; set; }
        string OEMSalesEmail { get; set; }
        string UserCode { get; set; }
        string UserName { get; set; }
        string UserPassword { get; set; }
        string UserLocks { get; set; }
        Int16 UserFolderID { get; set; }
        string UserPhone { get; set; }
        string UserFax { get; set; }
        string UserEMail { get; set; }
        Int16 CompanyCount { get; set; }
        string LoginCompanyName { get; set; }
        string DataFolder { get; set; }
        string EstimateFolder { get; set; }
        string CompanyGUID { get; set; }
        Int16 CompanyHidden { get; set; }
        string CompanyCode { get; set; }
        E_DatabaseType DataDatabaseType { get; set; }
        string DataDatabaseConnection { get; set; }
        string DataDatabaseUID { get; set; }
        string DataDatabasePWD { get; set; }
        E_DatabaseType EstimateDatabaseType { get; set; }
        string EstimateDatabaseConnection { get; set; }
        string EstimateDatabaseUID { get; set; }
        string EstimateDatabasePWD { get; set; }
        bool DataSQLMode { get; set; }
        bool EstimateSQLMode { get; set; }
        bool ACTInterface { get; set; }
        bool Dashboard { get; set; }
        bool SQLServer { get; set; }        
        bool FloatingLicense { get; set; }
        bool API { get; set; }
        void Initialize();
    }

    [Guid("E5F6B5E7-F273-4A29-A33D-661D550EA05A"), InterfaceType(ComInterfaceType.InterfaceIsDual), ComVisible(true)]
    public interface ILicenseReader
    {

        /// <summary>
        /// With no path given, the argument is an empty string; what that means is left to the
        /// implementing class.
        /// </summary>
        CompanyDataType LoadLicenseFile(string LicenseFile = "");
    }


}
