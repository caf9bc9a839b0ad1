/*
 * Shows sample calls into the material, speed/feed and feeds-speeds services. Each method creates
 * fresh service objects, passes literal IDs and names, and mostly discards the results.
 */
namespace MaterialLibraryCOM
{
    public class SampleUsage
    {
        public void GetMaterials()
        {
            MaterialService matService = new MaterialService();
            MaterialFeedSpeedService sfService = new MaterialFeedSpeedService();
            FeedsSpeedsService feedService = new FeedsSpeedsService();
            matService.GetActiveMaterials();
            matService.GetActiveMaterialsCount();
            sfService.GetClassCount();
            sfService.GetToolCount(11);
            sfService.GetMachineDutyIndex("Medium heavy duty");
            sfService.GetMachineDutyName(4);
            sfService.GetOpIDFromOldOpID(11);

            // The material ID is resolved by common name first, and that ID is then passed to
            // GetMaterial.
            long matID = matService.GetMaterialIDByCommonName("1212");
            matService.GetMaterial(matID);
        }

        public void GetToolList()
        {
            MaterialFeedSpeedService sfService = new MaterialFeedSpeedService();
            long OpID = 1;
            sfService.GetToolsForOperation(OpID);
        }

        public void GetDutyClasses()
        {
            MaterialService matService = new MaterialService();
            matService.GetMaterialDuties();
        }

        public void GetOperations()
        {
            MaterialFeedSpeedService sfService = new MaterialFeedSpeedService();
            sfService.GetMaterialSFOps();
        }

        public void GetSingleFeedSpeed()
        {
            FeedsSpeedsService feedService = new FeedsSpeedsService();

            double SFM;
            double IPR;
            double IPM;
            // The last three arguments are out parameters that receive the SFM, IPR and IPM values
            // printed on the next line.
            feedService.GetSingleFeedsSpeeds(1314, 2, 9, "Carbide", 0.2, 0.5, 0.25, out SFM, out IPR, out IPM);

            System.Console.WriteLine(string.Format("Got values: SFM: {0}, IPR: {1}, IPM: {2}", SFM, IPR, IPM));
        }

    }
}
