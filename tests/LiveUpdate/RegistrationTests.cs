/*
 * Checks the addresses that statistics, registration and update reporting build, by capturing
 * Debug output. A TextWriterTraceListener is added by the constructor and removed by Dispose. The
 * constructor appends company and statistics sections to the INI that UpdateServer's constructor
 * has just written, then reloads the company data. Every test therefore sends the same company
 * fields, and each call returns false because nothing is sent.
 */
using System;
using System.Diagnostics;
using System.IO;
using LiveUpdateCOM;
using Xunit;

namespace LibraryTests.LiveUpdate
{
    /// <summary>
    /// L5: statistics and registration. The address is built from the company data and
    /// program.ini's [statistics] and handed to a WebBrowser, which under Mono sends nothing, so no
    /// page loads and each call reports failure; live update prints the address to its debug
    /// output, where the test reads it.
    /// </summary>
    public class RegistrationTests : UpdateServer
    {
        /// <summary>
        /// Collects everything written to Debug during one test, and the tests read it back with
        /// ToString.
        /// </summary>
        private readonly StringWriter debugOutput = new StringWriter();
        private readonly TextWriterTraceListener listener;

        public RegistrationTests()
        {
            File.AppendAllLines(CompanyUtils.iniFilePath, new[] { "[company]", "CompanyName=Acme & Sons", "Address1=1 Mill Road", "City=Dayton", "State=OH", "Zip=45402",
                "[statistics]", "Machines=4", "Lathes=2", "[settings]" });
            CompanyUtils.LoadCompanyInfoFromIni();
            listener = new TextWriterTraceListener(debugOutput);
            // Debug.Listeners is shared by the whole process, so Dispose must remove this listener
            // or later tests would keep writing into this test's writer.
            Debug.Listeners.Add(listener);
        }

        public override void Dispose()
        {
            Debug.Listeners.Remove(listener);
            base.Dispose();
        }

        [Fact]
        public void UpdateStatistics_RecordsTheTimeAndSendsTheCompanyAndStatistics()
        {
            DateTime before = DateTime.Now.AddSeconds(-1);

            Assert.False(new LiveUpdateCOM.LiveUpdate().UpdateStatistics());

            // The call stores the time of the attempt under settings, key statistics update, even
            // though sending fails.
            DateTime recorded = IniUtils.GetINIDate(CompanyUtils.iniFilePath, "settings", "statistics update");
            Assert.InRange(recorded, before, DateTime.Now);
            string address = debugOutput.ToString();
            // The expected address is URL-encoded: spaces become +, the ampersand %26 and the
            // comma %2C. The two address lines are joined by two backslashes, encoded as %5C%5C,
            // and the date part uses MM-dd-yyyy.
            Assert.Contains("https://support.updates.example/statistics.asp?CompanyCode=0&RegisteredCompanyName=&CompanyName=Acme+%26+Sons"
                + "&CompanyAddress=1+Mill+Road%5C%5CDayton%2C+OH+45402&CurrentDate=" + DateTime.Now.ToString("MM-dd-yyyy"), address);
            // The Machines and Lathes counts come from the INI's statistics section, and with no
            // Log Statistics setting present the flag is sent as TRUE.
            Assert.Contains("&LogStatistics=TRUE&Machines=4&Lathes=2", address);
        }

        [Fact]
        public void RegisterSoftware_SendsTheMessageUnlessOnADevelopmentMachine()
        {
            // With the development variable set, RegisterSoftware reports success without building
            // a register address.
            Environment.SetEnvironmentVariable("MESDevelopment", "1");
            try
            {
                Assert.True(new LiveUpdateCOM.LiveUpdate().RegisterSoftware("Serial=123"));
                Assert.DoesNotContain("register.asp", debugOutput.ToString());
            }
            finally
            {
                // Cleared in finally so the variable cannot leak into the second half of the test
                // or into other tests.
                Environment.SetEnvironmentVariable("MESDevelopment", null);
            }

            Assert.False(new LiveUpdateCOM.LiveUpdate().RegisterSoftware("Serial=123"));
            Assert.Contains("https://support.updates.example/register.asp?CompanyCode=0", debugOutput.ToString());
            // The caller's text is appended after the BelsanoVersion field.
            Assert.Contains("&BelsanoVersion=&Serial=123", debugOutput.ToString());
        }

        [Fact]
        public void RegisterUpdate_SendsTheUpdatedFilesWithoutStatisticsWhenLoggingIsOff()
        {
            File.WriteAllText(Remember(Path.Combine(ProgramFolder, "belsano.exe")), "");
            // The program file's write time gives both BelsanoVersion and PreviousBelsanoVersion
            // in yyMMdd form, 260304 here.
            File.SetLastWriteTime(Path.Combine(ProgramFolder, "belsano.exe"), new DateTime(2026, 3, 4));
            // With Log Statistics turned off, LogStatistics=FALSE follows straight after the
            // updated file name.
            IniUtils.SetINIBoolean(CompanyUtils.iniFilePath, "settings", "Log Statistics", false);

            Assert.False(new UpdateUtils().RegisterUpdate("samples.pgm"));

            string address = debugOutput.ToString();
            Assert.Contains("https://support2.updates.example/update.asp?CompanyCode=0", address);
            Assert.Contains("&BelsanoVersion=260304&PreviousBelsanoVersion=260304&UpdateVersion=", address);
            Assert.Contains("&UpdatedFiles=samples.pgm&LogStatistics=FALSE", address);
        }
    }
}
