/*
 * Holds a decoded license file together with user, company-folder and database settings as one
 * flat set of read/write properties, exposed to COM through ICompanyDataType.
 * LicenseReader.LoadLicenseFile constructs it, calls Initialize to allocate the WC and Interfaces
 * arrays, and then fills the license-derived fields from fixed character positions. Properties the
 * loader doesn't set keep their defaults: null for strings and arrays, zero or false for value
 * types.
 */
using System;
using System.Runtime.InteropServices;

namespace CyvaNix
{
	/// <summary>
	/// ClassInterfaceType.None stops COM from generating a class interface, so COM clients reach
	/// these members only through ICompanyDataType.
	/// </summary>
	[ComVisible(true)]
	[Guid("F5DF4F16-0E9C-47B1-B897-C4836C54F665")]
	[ClassInterface(ClassInterfaceType.None)]
	public class CompanyDataType : ICompanyDataType {
		/// <summary>
		/// True when the test on the file's first character passes. In that case LicenseFileVersion
		/// comes from the second character; otherwise it is set to 1.
		/// </summary>
		public bool LicenseFileVersionSet { get; set; }
		public Int16 LicenseFileVersion { get; set; }
		public bool PerpetualLicense { get; set; }
		public Int32 MaintenanceValue { get; set; }
		public Int32 MaintenanceAmount { get; set; }
		public DateTime LicenseFileDate { get; set; }
		/// <summary>
		/// Built from four character codes at positions 50 to 53, weighted 1000, 100, 10 and 1,
		/// with a space counting as zero.
		/// </summary>
		public Int16 Code { get; set; }
		public String Name { get; set; }
		public String ScCompanyId { get; set; }
		public String ScUserId { get; set; }
		public String RegisteredName { get; set; }
		public String Address1 { get; set; }
		public String Address2 { get; set; }
		public String City { get; set; }
		public String State { get; set; }
		public String Zip { get; set; }
		public String Phone { get; set; }
		public String Fax { get; set; }
		public Int16 SystemMode { get; set; }
		public DateTime MaintenanceExpirationDate { get; set; }
		public float LicensedVersion { get; set; }
		/// <summary>
		/// Kept as a formatted "medium date" string rather than a DateTime, and left blank when any
		/// of its three date bytes is zero.
		/// </summary>
		public string SystemExpirationDate { get; set; }
		public bool KeylessRegistrationFlag { get; set; }
		public Int16 EngineeringUsers { get; set; }
		public Int16 AdministrativeUsers { get; set; }
		public Int16 AFRUsers { get; set; }
		public bool AFR3d { get; set; }
		public bool AFR2d { get; set; }
		public bool EstimateAnalysis { get; set; }
		public String SystemType { get; set; }
		/// <summary>
		/// Holds one of the SharedEnums KEYTYPE numbers; LoadLicenseFile assigns only 1, 3, 4, 5 or
		/// 102.
		/// </summary>
		public Int16 KeyType { get; set; }
		public String KeyName { get; set; }
		public Int16 DetectedKeyType { get; set; }
		public String DetectedKeyName { get; set; }
		public String DetectedKeyAbbr { get; set; }
		public String DetectedKeyNumber { get; set; }
		public String SystemName { get; set; }
		public String SystemAbbr { get; set; }
		public Boolean Export { get; set; }
		public Boolean ReportWriter { get; set; }
		public Boolean BOM { get; set; }
		public Boolean ToolLibrary { get; set; }
		/// <summary>
		/// Null until Initialize runs. LoadLicenseFile sets indexes 0 to 12, and slots 13 to 20
		/// stay false.
		/// </summary>
		public Boolean[] Interfaces { get; set; }
		/// <summary>
		/// Null until Initialize runs. It has 101 slots so that indexes 1 to 100 line up with the
		/// 100 workcenter flag characters, and slot 0 is forced on.
		/// </summary>
		public Boolean[] WC { get; set; }
		public String OEMCompanyName { get; set; }
		public String OEMPhone { get; set; }
		public String OEMFax { get; set; }
		public String OEMSupportEmail { get; set; }
		public String OEMSalesEmail { get; set; }
		public String UserCode { get; set; }
		public String UserName { get; set; }
		public String UserPassword { get; set; }
		public String UserLocks { get; set; }
		public Int16 UserFolderID { get; set; }
		public String UserPhone { get; set; }
		public String UserFax { get; set; }
		public String UserEMail { get; set; }
		public Int16 CompanyCount { get; set; }
		public String LoginCompanyName { get; set; }
		public String DataFolder { get; set; }
		public String EstimateFolder { get; set; }
		public String CompanyGUID { get; set; }
		public Int16 CompanyHidden { get; set; }
		public String CompanyCode { get; set; }
		public E_DatabaseType DataDatabaseType { get; set; }
		public String DataDatabaseConnection { get; set; }
		public String DataDatabaseUID { get; set; }
		public String DataDatabasePWD { get; set; }
		public E_DatabaseType EstimateDatabaseType { get; set; }
		public String EstimateDatabaseConnection { get; set; }
		public String EstimateDatabaseUID { get; set; }
		public String EstimateDatabasePWD { get; set; }
		public Boolean DataSQLMode { get; set; }
		public Boolean EstimateSQLMode { get; set; }
		public Boolean ACTInterface { get; set; }
		public Boolean Dashboard { get; set; }
		public Boolean SQLServer { get; set; }
		public Boolean FloatingLicense { get; set; }
		public Boolean API { get; set; }
		/// <summary>
		/// Must run before any code indexes WC or Interfaces, because both are null on a new
		/// instance. Calling it again replaces both arrays with all-false ones and drops earlier
		/// flags.
		/// </summary>
		public void Initialize() {
			WC = new bool[101];
			for (int i = 0; i < WC.Length; i++) {
				WC[i] = false;
			}
			Interfaces = new bool[21];
			for (int i = 0; i < Interfaces.Length; i++) {
				Interfaces[i] = false;
			}
		}
	}
}
