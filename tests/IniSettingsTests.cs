using System;
using System.Globalization;
using System.IO;
using System.Threading;
using LiveUpdateCOM;
using Xunit;

namespace LibraryTests
{
    /// <summary>
    /// L7: live update's settings in program.ini, read and written through IniUtils and IniFile.
    /// </summary>
    public class IniSettingsTests : IDisposable
    {
        private readonly string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ini");

        public void Dispose()
        {
            File.Delete(file);
        }

        [Fact]
        public void GetAndSet_EachKindOfValue()
        {
            var afternoon = new DateTime(2026, 12, 13, 14, 49, 32);
            IniUtils.SetINIString(file, "company", "CompanyName", "  Acme Tooling  ");
            IniUtils.SetINIValue(file, "Internet", "timeout", 120);
            IniUtils.SetINIBoolean(file, "updates", "17", true);
            IniUtils.SetINIDate(file, "settings", "statistics update", afternoon);

            Assert.Equal("Acme Tooling", IniUtils.GetINIString(file, "company", "CompanyName", ""));
            Assert.Equal(120F, IniUtils.GetINIValue(file, "Internet", "timeout", 300F));
            Assert.True(IniUtils.GetINIBoolean(file, "updates", "17", false));
            Assert.Contains("statistics update=Dec-13-2026 14:49:32", File.ReadAllText(file));
            Assert.Equal(afternoon, IniUtils.GetINIDate(file, "settings", "statistics update"));

            // Section and key names match without regard to case.
            Assert.Equal("120", IniUtils.GetINIString(file, "INTERNET", "TimeOut", ""));

            IniUtils.TrySetINIDate(file, "settings", "statistics update", afternoon.AddHours(-12));
            Assert.Equal(afternoon.AddHours(-12), IniUtils.GetINIDate(file, "settings", "statistics update"));
        }

        [Fact]
        public void Get_MissingFileSectionKeyOrUnparsableValueGivesTheDefault()
        {
            Assert.Equal("none", IniUtils.GetINIString(file, "company", "CompanyName", "none"));
            Assert.False(File.Exists(file));

            File.WriteAllText(file, "[company]\r\nCompanyName=Acme\r\ntimeout=soon\r\n");
            Assert.Equal("none", IniUtils.GetINIString(file, "other", "CompanyName", "none"));
            Assert.Equal("none", IniUtils.GetINIString(file, "company", "City", "none"));
            Assert.Equal(300F, IniUtils.GetINIValue(file, "company", "timeout", 300F));
            Assert.True(IniUtils.GetINIBoolean(file, "company", "timeout", true));
            Assert.Equal(new DateTime(2000, 1, 1), IniUtils.GetINIDate(file, "company", "timeout", new DateTime(2000, 1, 1)));
        }

        [Fact]
        public void Set_KeepsEveryOtherLine()
        {
            File.WriteAllLines(file, new[] { "; program settings", "[company]", "CompanyName=Acme", "City=Dayton", "", "[Internet]", "proxyname=" });

            IniUtils.SetINIString(file, "Company", "companyname", "Beta");
            IniUtils.SetINIString(file, "company", "Zip", "45402");
            IniUtils.SetINIString(file, "statistics", "Machines", "4");

            Assert.Equal(new[] { "; program settings", "[company]", "companyname=Beta", "City=Dayton", "Zip=45402", "", "[Internet]", "proxyname=", "[statistics]", "Machines=4" },
                File.ReadAllLines(file));
        }

        [Fact]
        public void CompanyUtils_LoadsTheCompanyFromProgramIniAndLooksForTheProgram()
        {
            File.WriteAllLines(CompanyUtils.iniFilePath, new[] { "[company]", "CompanyName=Acme Tooling", "Address1=1 Mill Road", "City=Dayton", "State=OH", "Zip=45402" });
            string program = Path.Combine(CompanyUtils.currentDirectory, "belsano.exe");
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                CompanyUtils.LoadCompanyInfoFromIni();
                Assert.Equal("Acme Tooling", CompanyUtils.CompanyData.Name);
                Assert.Equal("1 Mill Road", CompanyUtils.CompanyData.Address1);
                Assert.Equal("", CompanyUtils.CompanyData.Address2);
                Assert.Equal("Dayton", CompanyUtils.CompanyData.City);
                Assert.Equal("OH", CompanyUtils.CompanyData.State);
                Assert.Equal("45402", CompanyUtils.CompanyData.Zip);

                Assert.False(CompanyUtils.VelveVelExists());
                File.WriteAllText(program, "");
                Assert.True(CompanyUtils.VelveVelExists());

                // The version is read the same under a culture whose decimal separator is a comma.
                double version = CompanyUtils.SYSTEM_VERSION;
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                typeof(CompanyUtils).TypeInitializer.Invoke(null, null);
                Assert.Equal(version, CompanyUtils.SYSTEM_VERSION);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
                typeof(CompanyUtils).TypeInitializer.Invoke(null, null);
                File.Delete(program);
                File.Delete(CompanyUtils.iniFilePath);
            }
        }
    }
}
