/*
 * Decodes a fixed-layout license text file into a CompanyDataType. LoadLicenseFile reads the whole
 * file as one string and uses a parity test on the character at position 500 as a switch. It then
 * pulls each field from a fixed 1-based position: raw character codes for counts and dates, codes
 * shifted down by 64 for text and digits, and the parity test with the switch inverted for each
 * on/off feature. The version decoded from the first two characters decides which optional blocks
 * are read. A maintenance date too far ahead throws; otherwise the filled object is returned.
 */
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using IO = System.IO;

namespace CyvaNix
{
	[ComVisible(true)]
	[Guid("C04C4D7A-EA1A-4254-90F3-E162A9D1BAE5")]
	[ClassInterface(ClassInterfaceType.None)]
	public class LicenseReader : ILicenseReader
    {
		/// <summary>
		/// Default file name, appended to the application base directory when no path is given.
		/// </summary>
		private static string licenseFileName = "PROGRAM.LIC";

		public LicenseReader()
		{

		}

		/// <summary>
		/// Every position below is written as a 1-based offset minus 1, so Substring(n - 1, 1)
		/// reads the nth character. The file must hold at least 500 characters: a shorter one makes
		/// the first read, at position 500, throw ArgumentOutOfRangeException.
		/// </summary>
		public CompanyDataType LoadLicenseFile(string licenseFilePath = "")
		{
			// Primary Function
			string licenseData;

			// File variables
			var curDir = System.AppDomain.CurrentDomain.BaseDirectory;

			// Loaded from file 
			int day;
			int month;
			int year;

			// Misc
			int num;
			string tmp;// Temporary values

			string iCase;

			Console.WriteLine("");

			// A null, empty or whitespace-only path falls back to PROGRAM.LIC in the application
			// base directory.
			if (string.IsNullOrWhiteSpace(licenseFilePath))
            {
				licenseFilePath = curDir + licenseFileName;
			}

			if (!IO.File.Exists(licenseFilePath))
				throw new IO.FileNotFoundException("Cannot find file: " + licenseFilePath);

			// Checked before reading, so a zero-length file reports FormatException rather than a
			// Substring range error.
			if (new IO.FileInfo(licenseFilePath).Length == 0)
				throw new FormatException("File is empty: " + licenseFilePath);

			Console.WriteLine("LoadLicenseFile " + licenseFilePath);

			iCase = "1";
			// Encoding.Default decides how the bytes become characters, and therefore which codes
			// Strings.Asc returns at every position read below.
			licenseData = IO.File.ReadAllText(licenseFilePath, Encoding.Default);
			
			// Local Variables
			var licenseInfo = new CompanyDataType();
			
			// Allocates WC and Interfaces, which the flag assignments further down index into.
			licenseInfo.Initialize();
			// Parity switch for the whole file. Every later feature test passes !isEven, and the
			// maintenance numbers are parsed differently depending on it. Only the two Sc presence
			// flags use a fixed true instead.
			var isEven = Utils.IsEven(Strings.Asc(licenseData.Substring(500 - 1, 1)), true);
			
			licenseInfo.LicenseFileVersionSet = Utils.IsEven(Strings.Asc(licenseData.Substring(1 - 1, 1)), !isEven);

            if (licenseInfo.LicenseFileVersionSet)
            {
				iCase = "LicenseFileVersion";
				// The version is the raw code of the second character; for example, code 3 gives
				// version 3 and enables both optional blocks below.
				licenseInfo.LicenseFileVersion = (Int16)Strings.Asc(licenseData.Substring(2 - 1, 1));
            }
            else
            {
				licenseInfo.LicenseFileVersion = 1;
			}

			// Version 3 and up
			if (licenseInfo.LicenseFileVersion >= 3)
            {
				iCase = "MaintenanceValue";
				tmp = "";
                // Reads nine characters at positions 301 to 309, each shifted down by 64, so a
                // character with code 113 contributes '1' (code 49).
                for (num = 1; num <= 9; num++)
                {
					var testLetter = licenseData.Substring((300 - 1) + num, 1);
					var ascValue = Strings.Asc(testLetter);
					var charToAdd = (char)(ascValue - 64);
					tmp += charToAdd.ToString();
				}
				// When isEven holds, the shifted text goes straight to Conversions.ToLong;
				// otherwise it passes through vbUpdates.Val first. The long is then narrowed to
				// int.
				licenseInfo.MaintenanceValue = (int)(isEven ? Conversions.ToLong(tmp) : Conversions.ToLong(vbUpdates.Val(tmp)));

				iCase = "MaintenanceAmount";
				tmp = "";
                for (num = 1; num <= 9; num++)
                {
					string letter = licenseData.Substring((310 - 1) + num, 1);
					tmp += ((char)(Strings.Asc(letter) - 64)).ToString();
				}
				// Same decoding as MaintenanceValue, applied to positions 310 to 318.
				licenseInfo.MaintenanceAmount = (int)(isEven ? Conversions.ToLong(tmp) : Conversions.ToLong(vbUpdates.Val(tmp)));
			}
            else
            {
				licenseInfo.MaintenanceValue = 0;
				licenseInfo.MaintenanceAmount = 0;
			}

			// Version 2 and up
			if (licenseInfo.LicenseFileVersion >= 2)
            {
				iCase = "LicenseFileDate";
				// Day, month and year are raw character codes at positions 20, 21 and 22, with the
				// year offset from 2000; for example, code 24 gives 2024.
				day = Strings.Asc(licenseData.Substring(20 - 1, 1));
				month = Strings.Asc(licenseData.Substring(21 - 1, 1));
				year = 2000 + Strings.Asc(licenseData.Substring(22 - 1, 1));
				licenseInfo.LicenseFileDate = DateAndTime.DateSerial(year, day, month);
			}
            else
            {
				// Version 1 files get a fixed 1900-01-01.
				licenseInfo.LicenseFileDate = DateAndTime.DateSerial(1900, 1, 1);
			}

			// All versions
			iCase = "2";
			licenseInfo.RegisteredName = "";
			// Reads 80 shifted characters from positions 201 to 280. Each read has its own try, so
			// a failing character is logged with the name so far and skipped while the loop goes
			// on.
			for(num = 1; num <=80; num++)
            {
                try
                {
					licenseInfo.RegisteredName += ((char)(Strings.Asc(licenseData.Substring(200 - 1 + num, 1)) - 64)).ToString();
				}
                catch(Exception)
                {
					Console.WriteLine("name: " + licenseInfo.RegisteredName);
				}
			}
			// Strips the space padding around the name.
			licenseInfo.RegisteredName = Strings.Trim(licenseInfo.RegisteredName);
			Console.WriteLine("    CompanyData.RegisteredName=" + licenseInfo.RegisteredName);

			iCase = "3";
			// The character code is divided by ten; for example, code 35 gives version 3.5.
			licenseInfo.LicensedVersion = (float)(Strings.Asc(licenseData.Substring(46 - 1, 1)) / 10.0);
			Console.WriteLine("    CompanyData.LicensedVersion=" + licenseInfo.LicensedVersion);

			iCase = "4";
			// A space (code 32) counts as zero. For example, codes 32, 32, 1 and 2 give 0*1000 +
			// 0*100 + 1*10 + 2 = 12.
			var firstC = Strings.Asc(licenseData.Substring(50 - 1, 1));
			if (firstC == 32)
				firstC = 0;
			var secondC = Strings.Asc(licenseData.Substring(51 - 1, 1));
			if (secondC == 32)
				secondC = 0;
			var thirdC = Strings.Asc(licenseData.Substring(52 - 1, 1));
			if (thirdC == 32)
				thirdC = 0;
			var fourthC = Strings.Asc(licenseData.Substring(53 - 1, 1));
			if (fourthC == 32)
				fourthC = 0;
			licenseInfo.Code = (Int16)(((firstC * 1000) + (secondC * 100)) + (thirdC * 10) + (fourthC));
			
			iCase = "6";
			// A single character kept as is, without the 64 shift.
			licenseInfo.SystemType = licenseData.Substring(74 - 1, 1);

			iCase = "7";
			// The key type comes from the first passing test, checked at positions 80, 81, 82, 4
			// and 83 in that order. If none passes, or only position 83 does, the key is Temporary
			// (4).
			if (Utils.IsEven(Strings.Asc(licenseData.Substring(80 - 1, 1)), !isEven))
			{
				licenseInfo.KeyType = 1;
				licenseInfo.KeyName = "Client";
				Console.WriteLine("CompanyData.KeyType = KEYTYPE_CLIENT");
			}
			else if (Utils.IsEven(Strings.Asc(licenseData.Substring(80 + 1 - 1, 1)), !isEven))
			{
				licenseInfo.KeyType = 102;
				licenseInfo.KeyName = "SuperProNet";
				Console.WriteLine("CompanyData.KeyType = KEYTYPE_SUPERPRONET");
			}
			else if (Utils.IsEven(Strings.Asc(licenseData.Substring(82 - 1, 1)), !isEven))
			{
				licenseInfo.KeyType = 3;
				licenseInfo.KeyName = "NetSentinel";
				Console.WriteLine("CompanyData.KeyType = KEYTYPE_NETINEL");
			}
			else if (Utils.IsEven(Strings.Asc(licenseData.Substring(4 - 1, 1)), !isEven))
			{
				licenseInfo.KeyType = 5;
				licenseInfo.KeyName = "Cloud";
				Console.WriteLine("CompanyData.KeyType = KEYTYPE_CLOUD");
			}
			else if (Utils.IsEven(Strings.Asc(licenseData.Substring(83 - 1, 1)), !isEven))
			{
				licenseInfo.KeyType = 4;
				licenseInfo.KeyName = "Temporary";
				Console.WriteLine("CompanyData.KeyType = KEYTYPE_TEMPORARY");
			}
			else
			{
				licenseInfo.KeyType = 4;
				licenseInfo.KeyName = "Temporary";
				Console.WriteLine("CompanyData.KeyType = KEYTYPE_TEMPORARY");
			}

            // Sets KeyName again from KeyType. Every value the chain above assigns has a matching
            // case, so the name agrees with the number.
            switch (licenseInfo.KeyType)
            {
                case 1:
					licenseInfo.KeyName = "Client";
					break;
                case 102:
					licenseInfo.KeyName = "SuperProNet";
					break;
                case 3:
					licenseInfo.KeyName = "NetSentinel";
					break;
                case 5:
					licenseInfo.KeyName = "Cloud";
					break;
                case 4:
					licenseInfo.KeyName = "Temporary";
					break;
			}
			Console.WriteLine("    CompanyData.KeyName=" + licenseInfo.KeyName);

			iCase = "8";
			// User counts are raw character codes; for example, code 5 at position 61 means five
			// engineering users.
			licenseInfo.EngineeringUsers = (Int16)Strings.Asc(licenseData.Substring(61 - 1, 1));
			licenseInfo.AdministrativeUsers = (Int16)Strings.Asc(licenseData.Substring(62 - 1, 1));
			licenseInfo.AFRUsers = (Int16)Strings.Asc(licenseData.Substring(63 - 1, 1));

			// Export, ToolLibrary, AFR2d and EstimateAnalysis are always on; each of the other
			// features comes from its own flag character.
			licenseInfo.Export = true;
			licenseInfo.ReportWriter = Utils.IsEven(Strings.Asc(licenseData.Substring(68 - 1, 1)), !isEven);
			licenseInfo.BOM = Utils.IsEven(Strings.Asc(licenseData.Substring(70 - 1, 1)), !isEven);
			licenseInfo.ToolLibrary = true;
			licenseInfo.AFR3d = Utils.IsEven(Strings.Asc(licenseData.Substring(71 - 1, 1)), !isEven);
			licenseInfo.AFR2d = true;
			licenseInfo.EstimateAnalysis = true;
			licenseInfo.ACTInterface = Utils.IsEven(Strings.Asc(licenseData.Substring(92 - 1, 1)), !isEven);
			licenseInfo.Dashboard = Utils.IsEven(Strings.Asc(licenseData.Substring(93 - 1, 1)), !isEven);
			licenseInfo.SQLServer = Utils.IsEven(Strings.Asc(licenseData.Substring(94 - 1, 1)), !isEven);
			licenseInfo.FloatingLicense = Utils.IsEven(Strings.Asc(licenseData.Substring(95 - 1, 1)), !isEven);
			licenseInfo.API = Utils.IsEven(Strings.Asc(licenseData.Substring(96 - 1, 1)), !isEven);

			iCase = "9";
			// Interfaces[0] is always on. Indexes 1 to 12 each come from a flag position that
			// doesn't follow index order, and slots 13 to 20 keep the false set by Initialize.
			licenseInfo.Interfaces[0] = true;
			licenseInfo.Interfaces[3] = Utils.IsEven(Strings.Asc(licenseData.Substring(76 - 1, 1)), !isEven);
			licenseInfo.Interfaces[4] = Utils.IsEven(Strings.Asc(licenseData.Substring(77 - 1, 1)), !isEven);
			licenseInfo.Interfaces[2] = Utils.IsEven(Strings.Asc(licenseData.Substring(78 - 1, 1)), !isEven);
			// Index 5 is on when either position 79 or position 65 passes.
			licenseInfo.Interfaces[5] = Utils.IsEven(Strings.Asc(licenseData.Substring(79 - 1, 1)), !isEven) | Utils.IsEven(Strings.Asc(licenseData.Substring(65 - 1, 1)), !isEven);
			licenseInfo.Interfaces[8] = Utils.IsEven(Strings.Asc(licenseData.Substring(84 - 1, 1)), !isEven);
			licenseInfo.Interfaces[9] = Utils.IsEven(Strings.Asc(licenseData.Substring(85 - 1, 1)), !isEven);
			licenseInfo.Interfaces[7] = Utils.IsEven(Strings.Asc(licenseData.Substring(86 - 1, 1)), !isEven);
			licenseInfo.Interfaces[1] = Utils.IsEven(Strings.Asc(licenseData.Substring(87 - 1, 1)), !isEven);
			licenseInfo.Interfaces[10] = Utils.IsEven(Strings.Asc(licenseData.Substring(89 - 1, 1)), !isEven);
			licenseInfo.Interfaces[11] = Utils.IsEven(Strings.Asc(licenseData.Substring(90 - 1, 1)), !isEven);
			licenseInfo.Interfaces[12] = Utils.IsEven(Strings.Asc(licenseData.Substring(97 - 1, 1)), !isEven);
			licenseInfo.Interfaces[6] = Utils.IsEven(Strings.Asc(licenseData.Substring(98 - 1, 1)), !isEven);

			iCase = "11";
			licenseInfo.WC[0] = true;
            // WC[n] comes from position 100 + n, so indexes 1 to 100 cover positions 101 to 200.
            for (num = 1; num <= 100; num++)
				licenseInfo.WC[num] = Utils.IsEven(Strings.Asc(licenseData.Substring(100 - 1 + num, 1)), !isEven);

			iCase = "12";
			iCase = "13";
			// Runs after the loop, so slot 55 ends false whatever the file holds.
			licenseInfo.WC[55] = false;

			licenseInfo.SystemExpirationDate = "";
			// Raw codes at positions 40, 41 and 42. The year byte is two digits pivoted at 80; for
			// example, 25 gives 2025 and 95 gives 1995.
			day = Strings.Asc(licenseData.Substring(40 - 1, 1));
			month = Strings.Asc(licenseData.Substring(41 - 1, 1));
			year = Strings.Asc(licenseData.Substring(42 - 1, 1));

            // A zero in any of the three parts leaves the date blank instead of building one.
            if ((day > 0) & (month > 0) & (year > 0))
            {
                licenseInfo.SystemExpirationDate = Strings.Format(DateAndTime.DateSerial((int)(year > 80 ? 1900 + year : 2000 + year), day, month), "medium date");
            }

			iCase = "14";
			// For Temporary keys, an expiry string that doesn't parse as a date, or that lies more
			// than 13 months ahead by DateDiff, is replaced with today's date in the same format.
			if (licenseInfo.KeyType == 4)
			{
				Console.WriteLine("    Temporary License");
				if (!Information.IsDate(licenseInfo.SystemExpirationDate))
				{
					Console.WriteLine("    CompanyData.SystemExpirationDate '" + licenseInfo.SystemExpirationDate + "' is not a valid date");
					licenseInfo.SystemExpirationDate = Strings.Format(DateAndTime.Now, "medium date");
				}
				else if ((DateAndTime.DateDiff("m", DateAndTime.Now, Conversions.ToDate(licenseInfo.SystemExpirationDate)) > 13))
				{
					Console.WriteLine("    CompanyData.SystemExpirationDate '" + licenseInfo.SystemExpirationDate + "' is too far out");
					licenseInfo.SystemExpirationDate = Strings.Format(DateAndTime.Now, "medium date");
				}
			}


			iCase = "16";
			// Starts at 1983-01-01, which is kept when any byte at positions 47 to 49 is zero.
			// These bytes decode with the same 80 pivot as the system expiry.
			licenseInfo.MaintenanceExpirationDate = new DateTime(1983, 1, 1);
			day = Strings.Asc(licenseData.Substring(47 - 1, 1));
			month = Strings.Asc(licenseData.Substring(48 - 1, 1));
			year = Strings.Asc(licenseData.Substring(49 - 1, 1));
			if ((day > 0) & (month > 0) & (year > 0))
			{
				licenseInfo.MaintenanceExpirationDate = DateAndTime.DateSerial((int)(year > 80 ? 1900 + year : 2000 + year), day, month);
			}
			// A maintenance date more than 15 months past now aborts the whole load with
			// ArgumentOutOfRangeException, and nothing is returned.
			if (licenseInfo.MaintenanceExpirationDate > DateTime.Now.AddMonths(15))
			{
				throw new ArgumentOutOfRangeException("Your VelveVel maintenance agreement date is invalid at " + licenseInfo.MaintenanceExpirationDate.ToString("yyyy-MM-dd") + ".");
			}			
			Console.WriteLine("    CompanyData.MaintenanceExpirationDate=" + licenseInfo.MaintenanceExpirationDate.ToString());

			// PerpetualLicense ends false on every path through this method.
			licenseInfo.PerpetualLicense = false;
			if (licenseInfo.Code == 1)
				licenseInfo.PerpetualLicense = false;
			if (licenseInfo.KeyType == 4)
				licenseInfo.PerpetualLicense = false;

			// Should Cost - additional fields are existing in the file
			licenseInfo.ScCompanyId = "";
			// Unlike the feature flags, this test passes a fixed true, so isEven has no effect on
			// it. When it passes, 24 shifted characters at positions 402 to 425 form the id;
			// otherwise ScCompanyId stays blank.
			bool ScCompanyIdIsPresent = Utils.IsEven(Strings.Asc(licenseData.Substring(400 - 1, 1)), true);

            if (ScCompanyIdIsPresent)
            {
				for (num = 1; num <= 24; num++)
				{
					try
					{
						licenseInfo.ScCompanyId += ((char)(Strings.Asc(licenseData.Substring(401 - 1 + num, 1)) - 64)).ToString();
					}
					catch (Exception)
					{
						Console.WriteLine("ShouldCost CompanyId: " + licenseInfo.ScCompanyId);
					}
				}
				licenseInfo.ScCompanyId = Strings.Trim(licenseInfo.ScCompanyId);
			}

			licenseInfo.ScUserId = "";
			// Same scheme for the user id: the flag is at position 464 and the characters at
			// positions 466 to 489.
			bool ScUserIdIsPresent = Utils.IsEven(Strings.Asc(licenseData.Substring(464 - 1, 1)), true);

			if (ScUserIdIsPresent)
			{
				for (num = 1; num <= 24; num++)
				{
					try
					{
						licenseInfo.ScUserId += ((char)(Strings.Asc(licenseData.Substring(465 - 1 + num, 1)) - 64)).ToString();
					}
					catch (Exception)
					{
						Console.WriteLine("ShouldCost CompanyId: " + licenseInfo.ScUserId);
					}
				}
				licenseInfo.ScUserId = Strings.Trim(licenseInfo.ScUserId);
			}

			return licenseInfo;
		}
	}
}
