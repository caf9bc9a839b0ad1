/*
 * Holds the material library's settings for a COM client, reads and writes them as attributes of
 * one settings element in an XML config file, and passes the database type and path to the
 * Database class. The path-taking constructor first runs SetApplicationPath, which resolves the
 * config path, loads the file or creates it, fills in a default database path and sets the
 * database globals. Only after that can RunUpgradeCheck probe and upgrade the database, and the
 * language paths are worked out last. Property setters write to a MaterialLibrarySettings
 * instance, and the database and application setters also pass the change on. SaveXMLConfigValue
 * writes the current values back to the file.
 */
using MaterialLibraryCOM.Utils;
using MaterialLibraryCOM.Models;
using SharedStructures;
using System;
using System.Configuration;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;

namespace MaterialLibraryCOM
{
    /// <summary>
    /// Exposed to COM under a fixed GUID; ClassInterfaceType.None means COM clients reach it only
    /// through IAPIUtils, not through a generated class interface.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("CDB99B50-B576-44F7-A85B-B9C7647D941E")]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class APIUtils : IAPIUtils
    {
        #region Constants and enums

        /// <summary>
        /// Name of the XML element whose attributes hold every setting; reads use the first element
        /// with this tag.
        /// </summary>
        private const string matLibSettingsKey = "MaterialLibraryConfigSettings";
        private const string configFileName = @"MaterialLibrary.config";
        private const int DEFAULT_DECIMAL_PRECISION = 4;
        /// <summary>
        /// Relative to the assembly directory; used only when the loaded DBPath is blank.
        /// </summary>
        private const string defaultDatabaseFilepath = @"Resources\VelveVelMaterials.meb";

        #endregion

        #region Variables

        public bool isDebug = false;
        private MaterialLibrarySettings matLibSettings = new MaterialLibrarySettings();
        /// <summary>
        /// Static and shared by every instance, so constructing a second APIUtils with another path
        /// changes where all of them load, save and report errors. It starts in the AppDomain base
        /// directory until SetApplicationPath replaces it with a full path.
        /// </summary>
        private static string matLibConfigPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, configFileName);
        private LoggerFactory logger = new LoggerFactory();

        #endregion

        #region Properties

        /// <summary>
        /// Static, so a registration made through one instance is seen by all; SetDeveloperID
        /// clears it at the start of every call.
        /// </summary>
        public static bool RegisteredFlag { get; private set; }
        public bool MetricMode
        {
            get => matLibSettings.MetricMode;
            set => SetMetricMode(value);
        }
        public int DecimalPrecision
        {
            get => matLibSettings.DecimalPrecision;
            set => SetDecimalPrecision(value);
        }
        /// <summary>
        /// Setting DBPath or DBType also sends both values again to Database.SetDatabaseGlobals.
        /// </summary>
        public string DBPath
        {
            get => matLibSettings.DBPath;
            set => SetDBPath(value);
        }
        public string DBType
        {
            get => matLibSettings.DBType;
            set => SetDBType(value);
        }
        public string Language
        {
            get => matLibSettings.Language;
            set => SetLanguage(value);
        }
        /// <summary>
        /// Setting this recomputes baseLangPath and baseLangPathApp.
        /// </summary>
        public string ApplicationSetting
        {
            get => matLibSettings.ApplicationSetting;
            set => SetApplicationSetting(value);
        }
        public string baseLangPath { get; private set; }
        public string baseLangPathApp { get; private set; }

        #endregion Properties

        #region Public Methods

        /// <summary>
        /// Creates an APIUtilities
        /// </summary>
        public APIUtils()
        {
            // Loads no config file, so the upgrade probe uses whatever database globals are
            // already set, and the language folder comes from the default static config path.
            RunUpgradeCheck();
            UpdateBaseLanguagePath();
        }

        /// <summary>
        /// Creates an APIUtilities
        /// </summary>
        public APIUtils(string configPath, bool checkUpgrade = false, bool isDebug = false)
        {
            this.isDebug = isDebug;
            try
            {
                // Must come before RunUpgradeCheck, because this call is what points the Database
                // class at the configured database that the probe queries.
                SetApplicationPath(configPath);
                if(checkUpgrade)
                {
                    RunUpgradeCheck();
                }
            }
            catch (ConfigurationErrorsException e)
            {
                Console.WriteLine("CreateConfigurationFile: {0}", e.ToString());
            }
            // Runs even when loading failed, using the static config path as it stands at that
            // point.
            UpdateBaseLanguagePath();
        }

        private void RunUpgradeCheck()
        {
            try
            {
                // Skips the upgrade when the probe query returns nothing usable; any exception
                // from the probe or the upgrade is only logged.
                if (!HasDatabaseAccess())
                {
                    return;
                }
                UpgradeV01 upgradeDB = new UpgradeV01();
                upgradeDB.UpgradeDatabase();
            }
            catch (Exception ex)
            {
                Console.WriteLine("Failed to access database. Please check that it exists. " + ex.Message);
            }
        }

        public bool HasDatabaseAccess()
        {
            // Probes for the unit row with ID 1; a null, empty or whitespace result counts as no
            // access.
            return !string.IsNullOrWhiteSpace(Database.getSingleDBValue("SELECT UnitID FROM tblUnit WHERE UnitID = 1", ""));

        }

        public void SetApplicationPath(string configPath)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(configPath))
                {
                    // ProgramDirectory is the folder of this assembly, which can differ from the
                    // AppDomain base directory used for the static default.
                    configPath = Path.Combine(ProgramDirectory(),configFileName);
                    Console.WriteLine($"{DateTime.Now} Setup complete");
                }
                Console.WriteLine($"{DateTime.Now} Using config path: {configPath}");

                // GetFullPath resolves a relative path against the current working directory.
                matLibConfigPath = Path.GetFullPath(configPath);
                if (isDebug)
                {
                    Console.WriteLine("DEBUG - configPath: " + configPath);
                }
                // Creates the file with defaults when it is missing, then assigns each property
                // through its setter.
                LoadXMLConfigValues();

                if(string.IsNullOrWhiteSpace(matLibSettings.DBPath))
                {
                    // A blank DBPath from the file falls back to the Resources folder under the
                    // assembly folder.
                    matLibSettings.DBPath = Path.Combine(ProgramDirectory(), defaultDatabaseFilepath);
                }
                // Sent again here because LoadXMLConfigValues sets DBPath before DBType, so its
                // first push pairs the new path with the earlier type.
                Database.SetDatabaseGlobals(matLibSettings.DBType, matLibSettings.DBPath);
            }
            catch (UnauthorizedAccessException ex)
            {
                ThrowAccessPermissionsAndDie(ex);
            }
            catch (Exception ex)
            {
                // Any other failure, such as a malformed attribute value, is only logged; settings
                // after the bad one keep their earlier values and this final SetDatabaseGlobals
                // call is skipped.
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Returns true for a known developer ID with a matching password, and for the test ID
        /// without registering; unknown IDs or wrong passwords return false and leave
        /// RegisteredFlag false. DeveloperID must not be null, since it is lowercased before
        /// matching.
        /// </summary>
        public bool SetDeveloperID(string DeveloperID, string Pwd)
        {
            bool ret = false;
            RegisteredFlag = false;

            switch (DeveloperID.ToLower())
            {
                case "test":
                    RegisteredFlag = false;
                    ret = true;
                    break;
                case "ralbeto":
                case "geometric":
                    // The password is lowercased before the comparison, so any letter case is
                    // accepted here; a later branch compares it exactly.
                    if (Pwd.ToLower() == "developer-password-1")
                    {
                        RegisteredFlag = true;
                        ret = true;
                        // Goes through the property setter, so the language paths are recomputed;
                        // the value reaches the config file only when SaveXMLConfigValue runs.
                        ApplicationSetting = "SyvaLia";
                    }
                    break;
                case "belsano":
                    if (Pwd.ToLower() == "developer-password-2")
                    {
                        RegisteredFlag = true;
                        ret = true;
                    }
                    break;
                case "melderix":
                    if (Pwd == "DEVELOPER-PASSWORD-3")
                    {
                        RegisteredFlag = true;
                        ret = true;
                    }
                    break;
            }

            return ret;
        }

        public string ProgramPath()
        {
            // CodeBase gives the location as a URI, whereas ProgramPathLocation returns a plain
            // file path.
            return Assembly.GetExecutingAssembly().CodeBase;
        }

        public string ProgramPathLocation()
        {
            return Assembly.GetExecutingAssembly().Location;
        }

        public string ProgramDirectory()
        {
            return Path.GetDirectoryName(ProgramPathLocation());
        }

        public string ResourcesDirectory()
        {
            return Path.Combine(ProgramDirectory(), "Resources");
        }

        public string ProgramBaseDirectory()
        {
            return AppDomain.CurrentDomain.BaseDirectory;
        }

        public int GetArrayLength(object[] arrayToMeasure)
        {
            // Throws NullReferenceException when passed null.
            return arrayToMeasure.Length;
        }

        public string[] GetDBTypes()
        {
            return Database.GetAvailableDBTypes();
        }

        private void UpdateBaseLanguagePath()
        {
            // Only "SyvaLia" gives a non-empty application subfolder.
            switch (ApplicationSetting)
            {
                case "VelveVel":
                    baseLangPathApp = "";
                    break;
                case "SyvaLia":
                    baseLangPathApp = "SyvaLia";
                    break;
                default:
                    baseLangPathApp = "";
                    break;
            }
            // Does not include baseLangPathApp: for a config at C:\App\MaterialLibrary.config this
            // gives C:\App\Languages whatever the application setting.
            baseLangPath = GetLanguageFolder();
        }

        private string GetLanguageFolder()
        {
            // Uses the static config path, so it follows whichever path SetApplicationPath
            // resolved last.
            return Path.Combine(Path.GetDirectoryName(matLibConfigPath),"Languages");
        }


        #endregion

        #region Private Methods

        #region Properties

        private void SetMetricMode(bool value)
        {
            matLibSettings.MetricMode = value;
        }

        private void SetDecimalPrecision(int value)
        {
            matLibSettings.DecimalPrecision = value;
        }

        private void SetDBPath(string value)
        {
            matLibSettings.DBPath = value;
            // Both values are sent each time so the database layer holds the current path and type
            // as a pair.
            Database.SetDatabaseGlobals(matLibSettings.DBType, matLibSettings.DBPath);
        }

        private void SetDBType(string value)
        {
            matLibSettings.DBType = value;
            Database.SetDatabaseGlobals(matLibSettings.DBType, matLibSettings.DBPath);
        }

        private void SetLanguage(string value)
        {
            matLibSettings.Language = value;
        }

        private void SetApplicationSetting(string value)
        {
            matLibSettings.ApplicationSetting = value;
            UpdateBaseLanguagePath();
        }

        #endregion

        /// <summary>
        /// Reads the file, changes one attribute and saves it at once; a missing file starts from
        /// an empty document, to which a settings element is added.
        /// </summary>
        private void EditXMLConfigValue(string key, string value)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                if (File.Exists(matLibConfigPath))
                {
                    doc.Load(matLibConfigPath);
                }

                EditXMLConfigValue(key, value, doc);
                doc.Save(matLibConfigPath);
            }
            catch (UnauthorizedAccessException ex)
            {
                ThrowAccessPermissionsAndDie(ex);
            }
        }

        private void EditXMLConfigValue(string key, string value, XmlDocument doc)
        {
            try
            {
                XmlNodeList matlibsettings = doc.GetElementsByTagName(matLibSettingsKey);
                // Uses the first settings element, or creates one as the document's root element
                // when there is none.
                XmlElement root = (matlibsettings.Count < 1) ? (XmlElement)AppendNode(doc, matLibSettingsKey) : (XmlElement)matlibsettings[0];

                // Reuses an existing attribute so a key never appears twice; otherwise appends a
                // new one.
                XmlAttribute attribute = (root.GetAttributeNode(key) is XmlAttribute) ? root.GetAttributeNode(key) : AppendAttribute(doc, root, key);
                attribute.Value = value;
            }
            catch (UnauthorizedAccessException ex)
            {
                ThrowAccessPermissionsAndDie(ex);
            }
        }

        /// <summary>
        /// Writes all six settings into the file at configPath, which defaults to the config file
        /// beside this assembly, then asks Database to save its own settings. Any other content in
        /// an existing file is kept, because that document is loaded and edited rather than
        /// replaced.
        /// </summary>
        public void SaveXMLConfigValue(string configPath = "")
        {
            try
            {
                if (string.IsNullOrWhiteSpace(configPath))
                {
                    configPath = Path.Combine(ProgramDirectory(), configFileName);
                    Console.WriteLine("Defaulting config to path: " + configPath);

                }
                if (isDebug)
                {
                    Console.WriteLine("DEBUG - Saving config to: " + configPath);
                }
                XmlDocument doc = new XmlDocument();
                if (File.Exists(configPath))
                {
                    doc.Load(configPath);
                }

                EditXMLConfigValue("MetricMode", matLibSettings.MetricMode.ToString(), doc);
                EditXMLConfigValue("DecimalPrecision", matLibSettings.DecimalPrecision.ToString(), doc);
                EditXMLConfigValue("DBPath", matLibSettings.DBPath, doc);
                EditXMLConfigValue("DBType", matLibSettings.DBType, doc);
                EditXMLConfigValue("Language", matLibSettings.Language, doc);
                EditXMLConfigValue("ApplicationSetting", matLibSettings.ApplicationSetting, doc);
                doc.Save(configPath);
                if (isDebug)
                {
                    Console.WriteLine("DEBUG - Saving DB Settings with path: " + DBPath);
                }
                Database.SaveDatabaseSettings();
            }
            catch (UnauthorizedAccessException ex)
            {
                ThrowAccessPermissionsAndDie(ex);
            }
        }

        private void LoadXMLConfigValues()
        {
            if (!File.Exists(matLibConfigPath))
            {
                InitializeNewConfigFile();
            }
            XmlDocument doc = new XmlDocument();
            doc.Load(matLibConfigPath);
            // Expects the settings element to exist; only the first one is read.
            XmlElement root = (XmlElement)doc.GetElementsByTagName(matLibSettingsKey)[0];

            XmlAttribute attribute = root.GetAttributeNode("MetricMode");
            // A missing attribute gives false; any value other than true or false, in any letter
            // case, makes bool.Parse throw.
            MetricMode = ((attribute is XmlAttribute) && bool.Parse(attribute.Value));

            attribute = root.GetAttributeNode("DecimalPrecision");
            // For example, no DecimalPrecision attribute gives 4; a non-numeric value makes
            // int.Parse throw.
            DecimalPrecision = (attribute is XmlAttribute) ? int.Parse(attribute.Value) : DEFAULT_DECIMAL_PRECISION;

            attribute = root.GetAttributeNode("DBPath");
            // Assigning through the property sends this path to Database together with the DBType
            // held before the type is loaded below.
            DBPath = (attribute is XmlAttribute) ? attribute.Value : ".\\Resources\\VelveVelMaterials.meb";

            if (isDebug)
            {
                Console.WriteLine("DEBUG - DBPath: " + DBPath);
            }
            
            attribute = root.GetAttributeNode("DBType");
            DBType = (attribute is XmlAttribute) ? attribute.Value : "SQLite";

            attribute = root.GetAttributeNode("Language");
            Language = (attribute is XmlAttribute) ? attribute.Value : "Default";

            attribute = root.GetAttributeNode("ApplicationSetting");
            // Assigned last; its setter recomputes the language paths.
            ApplicationSetting = (attribute is XmlAttribute) ? attribute.Value : "Default";
        }

        private void InitializeNewConfigFile()
        {
            try
            {
                if(isDebug)
                {
                    Console.WriteLine("DEBUG - Initialize new config file at: " + matLibConfigPath);
                }
                XmlDocument doc = new XmlDocument();
                XmlDeclaration xmldecl = doc.CreateXmlDeclaration("1.0", "UTF-8", null);
                XmlElement root = doc.DocumentElement;
                // The document has no root yet, so InsertBefore with a null reference node appends
                // the declaration, and the settings element added next follows it.
                doc.InsertBefore(xmldecl, root);

                AppendNode(doc, matLibSettingsKey);
                // Saved before the edits below, because each EditXMLConfigValue call reloads this
                // file, sets one attribute and saves it again.
                doc.Save(matLibConfigPath);

                //If the settings control doesn't exist, set to defaults.
                EditXMLConfigValue("MetricMode", "false");
                EditXMLConfigValue("DecimalPrecision", string.Format("{0}", DEFAULT_DECIMAL_PRECISION));
                EditXMLConfigValue("DBPath", ".\\Resources\\VelveVelMaterials.meb");
                EditXMLConfigValue("DBType", "SQLite");
                EditXMLConfigValue("Language", "Default");
                EditXMLConfigValue("ApplicationSetting", "Default");
                // This then rewrites all six attributes from the in-memory settings and saves the
                // database settings.
                SaveXMLConfigValue(matLibConfigPath);
            }
            catch (UnauthorizedAccessException ex)
            {
                ThrowAccessPermissionsAndDie(ex);
            }
        }

        private XmlAttribute AppendAttribute(XmlDocument Doc, XmlElement root, string key)
        {
            XmlAttribute att = Doc.CreateAttribute(key);
            root.Attributes.Append(att);
            return att;
        }

        private XmlNode AppendNode(XmlDocument Doc, string node)
        {
            XmlElement root = Doc.CreateElement(node);
            // Appending an element to an XmlDocument makes it the document element.
            Doc.AppendChild(root);
            return root;
        }

        private static void ThrowAccessPermissionsAndDie(UnauthorizedAccessException ex)
        {
            // MessageBox.Show blocks until the user closes the dialog, so the exit below waits for
            // that.
            MessageBox.Show("You do not have sufficient permissions to read or write to \"" + matLibConfigPath + "\". " +
                            "Please contact your system administrator or verify that you have read and write access to the file and directory.");
            // Exits with code 1, a failure, which also ends any host process that has loaded this
            // component.
            System.Environment.Exit(1);
        }

        #endregion
    }
}
