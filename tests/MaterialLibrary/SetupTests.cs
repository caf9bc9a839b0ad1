/*
 * Checks how the library is set up. It covers APIFactory.Initialize writing a default config when
 * none exists, the APIUtils settings and their save to XML, a second application domain opening
 * the library without a config, and SetDeveloperID. Tests that change the working folder or create
 * a domain undo it in finally blocks.
 */
using System;
using System.IO;
using System.Xml.Linq;
using MaterialLibraryCOM;
using Xunit;

namespace LibraryTests.MaterialLibrary
{
    /// <summary>
    /// M1-M3: setting the library up from its config, its settings, developer registration.
    /// </summary>
    public class SetupTests : IDisposable
    {
        /// <summary>
        /// The settings file sits in the folder of the assembly that defines APIUtils.
        /// </summary>
        private static readonly string savedDatabaseSettings = Path.Combine(Path.GetDirectoryName(typeof(APIUtils).Assembly.Location), "Database.settings");

        public void Dispose()
        {
            // xUnit makes a new instance per test and disposes it afterwards, so no test inherits
            // a settings file saved by another.
            File.Delete(savedDatabaseSettings);
        }

        [Fact]
        public void Initialize_WritesAMissingConfigWithTheDefaultsAndUsesIt()
        {
            string folder = Path.Combine(Path.GetTempPath(), "config-" + Guid.NewGuid());
            Directory.CreateDirectory(folder);
            string config = Path.Combine(folder, "MaterialLibrary.config");
            string workingFolder = Environment.CurrentDirectory;
            try
            {
                // The default database path is relative to the working folder.
                Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
                // The config file does not exist yet. Initialize writes it with default attributes
                // and returns the same instance GetAPI hands out later.
                APIUtils api = APIFactory.Initialize(config);

                XElement settings = XDocument.Load(config).Root;
                Assert.Equal("MaterialLibraryConfigSettings", settings.Name.LocalName);
                Assert.Equal("False", (string)settings.Attribute("MetricMode"));
                Assert.Equal("4", (string)settings.Attribute("DecimalPrecision"));
                Assert.Equal(@".\Resources\VelveVelMaterials.meb", (string)settings.Attribute("DBPath"));
                Assert.Equal("SQLite", (string)settings.Attribute("DBType"));
                Assert.Equal("English", (string)settings.Attribute("Language"));
                Assert.Equal("Default", (string)settings.Attribute("ApplicationSetting"));

                Assert.Same(api, APIFactory.GetAPI());
                Assert.Equal(@".\Resources\VelveVelMaterials.meb", api.DBPath);
                // Language files are looked up in a Languages folder beside the config file.
                Assert.Equal(Path.Combine(folder, "Languages"), api.baseLangPath);
                // The shipped database holds no materials.
                Assert.Equal(0, new MaterialService().GetActiveMaterialsCount());
            }
            finally
            {
                Environment.CurrentDirectory = workingFolder;
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void Settings_AreSavedAndALaterProcessOpensTheSameDatabase()
        {
            APIUtils api = TestDatabase.Create();
            Assert.Equal(3, new MaterialService().GetActiveMaterialsCount());
            Assert.Equal(new[] { "SQLite", "MSAccess", "MSAccess97" }, api.GetDBTypes());

            string other = TestDatabase.FilePath + ".copy";
            File.Copy(TestDatabase.FilePath, other);
            // The services now read the copy. The count stays 3 after the update made through
            // TestDatabase.Run, so they no longer read the database it changed.
            api.DBPath = other;
            api.MetricMode = true;
            api.DecimalPrecision = 6;
            api.Language = "Deutsch";
            api.ApplicationSetting = "SyvaLia";
            // Setting ApplicationSetting also sets baseLangPathApp to the same value.
            Assert.Equal("SyvaLia", api.baseLangPathApp);
            TestDatabase.Run("UPDATE tblMaterial SET ActiveFlag = 0 WHERE MaterialID = 1");
            Assert.Equal(3, new MaterialService().GetActiveMaterialsCount());

            string saved = Path.Combine(Path.GetDirectoryName(other), "saved.config");
            // The saved file holds the changed values, with DBType still SQLite.
            api.SaveXMLConfigValue(saved);
            XElement settings = XDocument.Load(saved).Root;
            Assert.Equal("True", (string)settings.Attribute("MetricMode"));
            Assert.Equal("6", (string)settings.Attribute("DecimalPrecision"));
            Assert.Equal(other, (string)settings.Attribute("DBPath"));
            Assert.Equal("SQLite", (string)settings.Attribute("DBType"));
            Assert.Equal("Deutsch", (string)settings.Attribute("Language"));
            Assert.Equal("SyvaLia", (string)settings.Attribute("ApplicationSetting"));

            // A later process that sets nothing: a new application domain with its own statics.
            AppDomain later = AppDomain.CreateDomain("later", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                var caller = (LaterCaller)later.CreateInstanceAndUnwrap(typeof(LaterCaller).Assembly.FullName, typeof(LaterCaller).FullName);
                // A count of 3 shows the later domain opened the copy, not the database where
                // material 1 was deactivated.
                Assert.Equal(3, caller.ActiveMaterialsCount());
            }
            finally
            {
                AppDomain.Unload(later);
            }
        }

        [Fact]
        public void SetDeveloperID_RefusesUnknownIdsAndWrongPasswordsAndTestLeavesTheCallerUnregistered()
        {
            APIUtils api = TestDatabase.Create();

            // Unknown IDs and wrong passwords return false and leave RegisteredFlag false and
            // ApplicationSetting at Default.
            Assert.False(api.SetDeveloperID("someone", "developer-password-1"));
            Assert.False(APIUtils.RegisteredFlag);
            Assert.False(api.SetDeveloperID("ralbeto", "wrong"));
            Assert.False(api.SetDeveloperID("belsano", "wrong"));
            Assert.False(api.SetDeveloperID("melderix", "wrong"));
            Assert.False(APIUtils.RegisteredFlag);
            Assert.Equal("Default", api.ApplicationSetting);

            // TEST is accepted with an empty password yet leaves RegisteredFlag false; a null ID
            // throws NullReferenceException.
            Assert.True(api.SetDeveloperID("TEST", ""));
            Assert.False(APIUtils.RegisteredFlag);
            Assert.Throws<NullReferenceException>(() => api.SetDeveloperID(null, ""));
        }
    }

    /// <summary>
    /// Plays a caller in another application domain that creates the library without a config.
    /// </summary>
    public class LaterCaller : MarshalByRefObject
    {
        public int ActiveMaterialsCount()
        {
            // The instance is discarded; constructing it with no config path is the setup this
            // caller does before any service call.
            new APIUtils();
            return new MaterialService().GetActiveMaterialsCount();
        }
    }
}
