using System;
using System.Collections.Generic;
using System.IO;
using CyvaNix;
using Xunit;

namespace LibraryTests
{
    /// <summary>
    /// C1-C3. The licence check is only tried on files that it refuses; no test makes a file that
    /// it accepts.
    /// </summary>
    public class LicenseReaderTests
    {
        [Fact]
        public void LoadLicenseFile_RefusesMissingEmptyShortAndUndecodableFiles()
        {
            var reader = new LicenseReader();
            // The default path is PROGRAM.LIC beside the caller, and there is none.
            Assert.Throws<FileNotFoundException>(() => reader.LoadLicenseFile());

            string file = Path.GetTempFileName();
            try
            {
                File.WriteAllText(file, "");
                Assert.Throws<FormatException>(() => reader.LoadLicenseFile(file));

                File.WriteAllText(file, new string('A', 120));
                Assert.Throws<ArgumentOutOfRangeException>(() => reader.LoadLicenseFile(file));

                // Spaces read as a version 32 file whose maintenance value holds no number.
                File.WriteAllText(file, new string(' ', 500));
                Assert.Throws<InvalidCastException>(() => reader.LoadLicenseFile(file));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void PrecisionCompanyDataType_FillsThePropertiesNamedInTheDictionary()
        {
            var data = new PrecisionCompanyDataType(new Dictionary<string, object>
            {
                { "CompanyName", "Acme Tooling" },
                { "CompanyCode", "3269" },
                { "MaintenanceValue", 12.5 },
                { "PurchaseDate", "2024-05-06" },
                { "ExpirationDate", "Fully Activated" },
                { "WC", new object[] { true, 0, 1 } },
                { "API", true },
                { "NotAProperty", 1 }
            });

            Assert.Equal("Acme Tooling", data.CompanyName);
            Assert.Equal(3269, data.CompanyCode);
            Assert.Equal(12.5, data.MaintenanceValue);
            Assert.Equal(new DateTime(2024, 5, 6), data.PurchaseDate);
            Assert.Equal("Fully Activated", data.ExpirationDate);
            Assert.Equal(new[] { true, false, true }, data.WC);
            Assert.True(data.API);
            Assert.Null(data.Email);
            Assert.Equal(new DateTime(0), new PrecisionCompanyDataType(new Dictionary<string, object> { { "MaintExpDate", "not a date" } }).MaintExpDate);
        }

        [Fact]
        public void Utils_ParityJoinsTheDigitsOfAValue()
        {
            Assert.True(Utils.IsEven(4));
            Assert.True(Utils.IsOdd("4.1"));
            // "1.2" is read as 12 unless the plain number is asked for.
            Assert.True(Utils.IsEven("1.2"));
            Assert.False(Utils.IsEven("1.2", false));
            Assert.Throws<FormatException>(() => Utils.IsEven("abc"));
        }

        [Fact]
        public void Utils_NulConversionsGiveTheEmptyValueForDBNullAndUnparsableText()
        {
            Assert.Equal(0, Utils.NulInteger(DBNull.Value));
            Assert.Equal(0, Utils.NulInteger("1.5"));
            Assert.Equal(42, Utils.NulInteger("42"));
            Assert.Equal(0F, Utils.NulFloat(DBNull.Value));
            Assert.Equal(-2.5F, Utils.NulFloat("-2.5"));
            Assert.False(Utils.NulBoolean(DBNull.Value));
            Assert.False(Utils.NulBoolean("1"));
            Assert.True(Utils.NulBoolean("TRUE"));
            Assert.Equal("", Utils.NulText(DBNull.Value));
            Assert.Equal("7", Utils.NulText(7));
            Assert.Equal(new DateTime(2024, 5, 6), Utils.NulDate("2024-05-06"));
            Assert.Equal(new DateTime(0), Utils.NulDate(DBNull.Value));
            Assert.Equal(new DateTime(0), Utils.NulDate(null));
        }

        [Fact]
        public void Utils_CharactersAndRandomNumbersHaveTheAskedParity()
        {
            Assert.Equal('A', Utils.Int32ToUnicode(65));

            int even = Utils.ControlCharacter(true)[0];
            int odd = Utils.ControlCharacter(false)[0];
            Assert.InRange(even, 32, 126);
            Assert.Equal(0, even % 2);
            Assert.InRange(odd, 32, 126);
            Assert.Equal(1, odd % 2);

            short low = 10, high = 12;
            string parity = "odd";
            Assert.Equal(11, Utils.GetRandomNumber(ref low, ref high, ref parity));
        }

        [Fact]
        public void Utils_DeleteFileAndDeleteFileOfType()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            try
            {
                File.WriteAllText(Path.Combine(folder, "a.lic"), "a");
                File.WriteAllText(Path.Combine(folder, "b.lic"), "b");
                File.WriteAllText(Path.Combine(folder, "c.txt"), "c");

                Utils.DeleteFileOfType(folder, "*.lic");
                Assert.Equal(new[] { Path.Combine(folder, "c.txt") }, Directory.GetFiles(folder));

                Utils.DeleteFile(Path.Combine(folder, "c.txt"));
                Assert.Empty(Directory.GetFiles(folder));

                // Failures are only written to the console.
                Utils.DeleteFile(Path.Combine(folder, "missing", "x.lic"));
                Utils.DeleteFileOfType(Path.Combine(folder, "missing"), "*.lic");
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void CompanyDataType_InitializeClearsTheWorkcenterAndInterfaceFlags()
        {
            var data = new CompanyDataType();
            data.Initialize();
            Assert.Equal(101, data.WC.Length);
            Assert.Equal(21, data.Interfaces.Length);
            Assert.DoesNotContain(true, data.WC);
            Assert.DoesNotContain(true, data.Interfaces);
        }
    }
}
