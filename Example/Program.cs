using System;
using System.IO;
using System.Linq;
using CyvaNix;
using MaterialLibraryCOM;
using MaterialLibraryCOM.Models;

namespace Example
{
    /// <summary>
    /// Plays the caller of the three libraries: lists what the material library holds, looks up one
    /// feed and speed, checks for live updates and tries the licence reader.
    /// Usage: Example.exe [MaterialLibrary.config]
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // Once initialized, the material library sends Console output to its log file.
            TextWriter output = Console.Out;

            APIUtils api = APIFactory.Initialize(args.Length > 0 ? args[0] : "");
            output.WriteLine("Material library database: " + api.DBPath);

            var materials = new MaterialService();
            var feedSpeeds = new MaterialFeedSpeedService();
            ActiveMaterial[] active = materials.GetActiveMaterials();
            output.WriteLine("Active materials: " + active.Length);
            foreach (ActiveMaterial material in active)
            {
                output.WriteLine("  " + material.CommonName + " (" + material.ClassName + ")");
            }

            MaterialDuty[] duties = materials.GetMaterialDuties();
            output.WriteLine("Machine duties: " + duties.Length);
            foreach (MaterialDuty duty in duties)
            {
                output.WriteLine("  " + duty.MaterialDutyID + " " + duty.DutyName);
            }

            MaterialSpeedFeedOp[] operations = feedSpeeds.GetMaterialSFOps();
            output.WriteLine("Operations: " + operations.Length);
            foreach (MaterialSpeedFeedOp operation in operations)
            {
                output.WriteLine("  " + operation.OpID + " " + operation.OpName);
            }

            // One lookup by names: the first material, duty, operation and tool the library lists.
            string materialName = active.Select(m => m.CommonName).FirstOrDefault() ?? "";
            string dutyName = duties.Select(d => d.DutyName).FirstOrDefault() ?? "";
            long opID = operations.Select(o => o.OpID).FirstOrDefault();
            string toolName = feedSpeeds.GetToolsForOperation(opID).Select(t => t.ToolName).FirstOrDefault() ?? "";
            MaterialData data = feedSpeeds.GetMaterialData(materialName, opID, dutyName, toolName);
            new FeedsSpeedsService().GetSingleFeedsSpeeds(data.MaterialID, data.DutyID, opID, toolName, 0.5, 0.5, 0, out double sfm, out double ipr, out double ipm);
            output.WriteLine(string.Format("Feed and speed of '{0}', '{1}', operation {2}, '{3}' at 0.5: SFM {4}, IPR {5}, IPM {6}",
                materialName, dutyName, opID, toolName, sfm, ipr, ipm));

            string updateList = "";
            bool pending = new LiveUpdateCOM.LiveUpdate().CheckForLiveUpdates(ref updateList);
            output.WriteLine("Live updates pending: " + pending);
            output.WriteLine("  " + updateList.Replace(Environment.NewLine, Environment.NewLine + "  "));

            try
            {
                CompanyDataType company = new LicenseReader().LoadLicenseFile();
                output.WriteLine("Licensed to: " + company.RegisteredName);
            }
            catch (Exception e)
            {
                output.WriteLine("Licence reader: " + e.Message);
            }
        }
    }
}
