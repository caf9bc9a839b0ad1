/*
 * Declares the COM-facing contracts of the library: data interfaces for materials, duties, feed
 * and speed definitions and measures, and service interfaces for material lookups, feed and speed
 * queries and settings. Every interface except IMaterialFeedSpeedMeasures carries a fixed Guid, is
 * dual, so clients can bind through the vtable or late through IDispatch, and is ComVisible. Data
 * interfaces sit in MaterialLibraryCOM.Models and service interfaces in MaterialLibraryCOM. COM
 * clients bind by interface ID and member position, so a changed Guid or an added, removed or
 * reordered member breaks clients built against the old layout.
 */
using MaterialLibraryCOM.Models;
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace MaterialLibraryCOM.Models
{
    // =======================================================================
    // ActiveMaterial data object
    // =======================================================================
    [Guid("3A174C3F-CEDF-44B8-9A9E-31B22B071151")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IActiveMaterial
    {
        /// <summary>
        /// A short view of a material that gives its class as ClassName text, where the management
        /// interfaces below carry MaterialClassID.
        /// </summary>
        long MaterialID { get; set; }
        string CommonName { get; set; }
        string UnifiedNumber { get; set; }
        string ASTM { get; set; }
        string SAE { get; set; }
        string Description { get; set; }
        string ClassName { get; set; }
    }
    // =======================================================================
    // MaterialLibraryManageObject -
    // provides a read/write class for a material
    // =======================================================================

    [Guid("65B5CB20-D2D9-4B26-A32B-CF8F239D56B4")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IMaterialLibraryManageObject
    {
        /// <summary>
        /// Read/write view of a full material; beyond IMaterialBaseInfo it adds MaterialDutyID,
        /// MaterialName5 to MaterialName10, MFactor, PrimaryFlag and ActiveFlag.
        /// </summary>
        long MaterialID { get; set; }
        string CommonName { get; set; }
        string UnifiedNumber { get; set; }
        string ASTM { get; set; }
        string SAE { get; set; }
        string Description { get; set; }
        long MaterialClassID { get; set; }
        long MaterialDutyID { get; set; }
        double Density { get; set; }
        double HPTurn { get; set; }
        double HPDrill { get; set; }
        double HPMill { get; set; }
        string MaterialName5 { get; set; }
        string MaterialName6 { get; set; }
        string MaterialName7 { get; set; }
        string MaterialName8 { get; set; }
        string MaterialName9 { get; set; }
        string MaterialName10 { get; set; }
        /// <summary>
        /// Named Comments here but Comment in IMaterialBaseInfo.
        /// </summary>
        string Comments { get; set; }
        long MFactor { get; set; }
        /// <summary>
        /// The flags are typed long, not bool.
        /// </summary>
        long PrimaryFlag { get; set; }
        long ActiveFlag { get; set; }
        long MATINDEX { get; set; }
    }
    // =======================================================================
    // MaterialFull object
    // =======================================================================
    [Guid("A2FA0EB9-3755-4941-947A-5508DCDE130E")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IMaterialFullCostInfo : IMaterialLibraryManageObject
    {
        /// <summary>
        /// Adds two cost figures, each paired with its own DateTime property, to the management
        /// interface.
        /// </summary>
        double ScrapValue { get; set; }
        DateTime ScrapValueDate { get; set; }
        double AverageCost { get; set; }
        DateTime AverageCostDate { get; set; }
    }
    // =======================================================================
    // MaterialBase object
    // =======================================================================
    [Guid("959A8111-189A-44C5-A102-A37098056F35")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]

    public interface IMaterialBaseInfo
    {
        /// <summary>
        /// The smaller read/write material view, without the duty, extra names, factor and flags.
        /// </summary>
        long MaterialID { get; set; }
        string CommonName { get; set; }
        string UnifiedNumber { get; set; }
        string ASTM { get; set; }
        string SAE { get; set; }
        string Description { get; set; }
        string Comment { get; set; }
        long MaterialClassID { get; set; }
        double Density { get; set; }
        double HPTurn { get; set; }
        double HPDrill { get; set; }
        double HPMill { get; set; }
        long MATINDEX { get; set; }
    }

    /// <summary>
    /// Same four cost members as IMaterialFullCostInfo, built on IMaterialBaseInfo instead.
    /// </summary>
    [Guid("4F2963C7-90A2-4FC3-B994-E5ABC9DA9AE6")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IMaterialBaseCostInfo : IMaterialBaseInfo
    {
        double ScrapValue { get; set; }
        DateTime ScrapValueDate { get; set; }
        double AverageCost { get; set; }
        DateTime AverageCostDate { get; set; }
    }
}

namespace MaterialLibraryCOM
{
    /// <summary>
    /// Material lookups; results are arrays and objects of concrete classes rather than the
    /// interfaces above.
    /// </summary>
    [Guid("CFA7C024-D1C0-4D11-85F2-0AC2A47F19CC")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IMaterialService
    {
       ActiveMaterial[] GetActiveMaterials();

        MaterialDuty[] GetMaterialDuties();

        MaterialLibraryManageObject GetMaterial(long materialID);

        /// <summary>
        /// Lookups by name or MATINDEX return a long ID rather than an object.
        /// </summary>
        long GetMaterialIDByCommonName(string matName);

        long GetMaterialIDByIndex(long MATINDEX);

        int GetActiveMaterialsCount();
    }
}

namespace MaterialLibraryCOM.Models
{
    // =======================================================================
    // MaterialDuty object
    // =======================================================================

    [Guid("837EA6C8-D5B2-459A-87E6-197CA2D11C14")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IMaterialDuty
    {
        /// <summary>
        /// The duty's ID and name plus a modify_ts timestamp.
        /// </summary>
        long MaterialDutyID { get; set; }
        string DutyName { get; set; }
        DateTime modify_ts { get; set; }
    }
    // =======================================================================
 // ~MaterialFeedSpeedDefinition
 // =======================================================================
    [Guid("4111F231-2CB3-4B79-9D05-E3367E3B45D7")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IMaterialFeedSpeedDefinition
    {
       /// <summary>
       /// Identifies a feed and speed definition by IDs alone: material, operation, duty and tool
       /// material.
       /// </summary>
       long SpeedFeedID { get; set; }
       long MaterialID { get; set; }
       long OpID { get; set; }
       long DutyID { get; set; }
       long ToolMaterialID { get; set; }
    }
}

namespace MaterialLibraryCOM
{
    [Guid("65E67790-1286-4213-92EC-F09836D6C999")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IFeedsSpeedsService
    {
        /// <summary>
        /// Returns its three results through the out parameters SFM, IPR and IPM; the tool material
        /// is passed by name, not by ID.
        /// </summary>
        void GetSingleFeedsSpeeds(long materialID, long materialDutyID, long operationID, string toolMaterial, double param1, double param2, double param3, out double SFM, out double IPR, out double IPM);

        /// <summary>
        /// Obsolete with error set to true, so .NET code that calls it fails to build while the
        /// member keeps its slot in the interface.
        /// </summary>
        [Obsolete("Removed in favor of GetFeedsSpeeds.", true)]
        MaterialSpeedFeedMetric[] getFSCalcsRange(long opRangeID = 0);

        /// <summary>
        /// Takes and returns string arrays rather than numbers.
        /// </summary>
        string[] getSingleFSMetric(long materialID, long dutyID, long opID, long toolID, string[] arrMeasure);

        MaterialSpeedFeedOpData[] GetFeedsSpeeds(long materialID, long toolNameID, long materialDutyID, long operationID);

        /// <summary>
        /// Same obsolete-with-error marking as getFSCalcsRange.
        /// </summary>
        [Obsolete("Removed in favor of GetFeedsSpeeds.", true)]
        MaterialSpeedFeedOpData[] GetSpeedFeedsByRange(long operationID, long opRangeID, string rangeTitle = "", string rangeTitleMetric = "");
    }
    
    [Guid("20684FDE-D801-4FD1-9683-021C38270555")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IMaterialFeedSpeedService
    {
        /// <summary>
        /// Takes names for material, duty and tool material and an ID for the operation; the
        /// MaterialData result carries both names and IDs.
        /// </summary>
        MaterialData GetMaterialData(string materialName, long opID, string dutyName, string toolMaterialName);

        MaterialSpeedFeedOpLabel GetMaterialSFOpLabels(long OpID);

        MaterialSpeedFeedOp[] GetMaterialSFOps();

        /// <summary>
        /// Both obsolete members here point callers to FeedsSpeedsService.GetFeedsSpeeds.
        /// </summary>
        [Obsolete("Removed in favor of FeedsSpeedsService.GetFeedsSpeeds.", true)]
        long GetMaterialDefinitionID(long materialID, long toolNameID, long materialDutyID, long operationID);

        [Obsolete("Removed in favor of FeedsSpeedsService.GetFeedsSpeeds.", true)]
        MaterialSpeedFeedOpRange[] GetRanges(long DefinitionID);

        /// <summary>
        /// Matches the static ToolHandler.GetToolsForOperation in signature.
        /// </summary>
        MaterialSpeedFeedOpTool[] GetToolsForOperation(long OperationID);

        long GetOpIDFromOldOpID(long oldOpID);

        long GetOpIDByName(string opName);


        int GetClassCount();

        int GetMachineDutyCount();

        string GetClassName(long classID);

        string GetMachineDutyName(long materialDutyID);

        long GetClassIndex(string dutyName);

        long GetMachineDutyIndex(string dutyName);

        int GetToolCount(long OperationID);

        string GetToolName(long toolNameID);

        /// <summary>
        /// Matches the static ToolHandler.GetToolID in signature, which returns 0 when no tool
        /// matches.
        /// </summary>
        long GetToolID(long OperationID, string toolName);


        int GetOperationsCount();

    }
    /// <summary>
    /// Settings are get/set properties, and the path methods take no arguments and return strings.
    /// </summary>
    [Guid("AD5D727A-7C92-4414-AC05-B41A84A11920")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IAPIUtils
    {
        bool SetDeveloperID(string DeveloperName, string Password);

        bool MetricMode { get; set; }

        string DBPath { get; set; }

        string DBType { get; set; }

        string Language { get; set; }

        int DecimalPrecision { get; set; }

        string ProgramPath();

        string ProgramPathLocation();

        string ProgramDirectory();

        /// <summary>
        /// An object[] argument reaches COM as an array of VARIANTs.
        /// </summary>
        int GetArrayLength(object[] arrayToMeasure);

        void SetApplicationPath(string configPath);

        void SaveXMLConfigValue(string configPath);

    }
}

namespace MaterialLibraryCOM.Models
{
    /// <summary>
    /// Four measures plus a MeasureID.
    /// </summary>
    [Guid("2EBC9657-4B2A-4656-9710-658D5C3A2827")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IMaterialSpeedFeedMetric
    {
        long MeasureID { get; set; }
        double Measure1 { get; set; }
        double Measure2 { get; set; }
        double Measure3 { get; set; }
        double Measure4 { get; set; }
    }

    /// <summary>
    /// The same four measures without MeasureID, and without the COM attributes the other
    /// interfaces here carry.
    /// </summary>
    public interface IMaterialFeedSpeedMeasures
    {
        double Measure1 { get; set; }
        double Measure2 { get; set; }
        double Measure3 { get; set; }
        double Measure4 { get; set; }
    }

    /// <summary>
    /// Holds names and IDs side by side for material, duty and tool material, plus the operation
    /// and definition IDs.
    /// </summary>
    [Guid("38D372BE-1E93-4992-A75B-E7B5859502C9")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IMaterialData
    {
        string MaterialName { get; set; }
        long MaterialID { get; set; }
        long OpID { get; set; }
        string DutyName { get; set; }
        long DutyID { get; set; }
        string ToolMaterialName { get; set; }
        long ToolMaterialID { get; set; }
        long DefinitionID { get; set; }
    }      

}
