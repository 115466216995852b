using System.Configuration;

namespace SystemModel.DisposeModel
{
    /// <summary>The hospital's code and name, from the appSettings HisCode and HisName.</summary>
    public class HisModel
    {
        public static string strHisCode = ConfigurationManager.AppSettings["HisCode"];
        public static string strHisName = ConfigurationManager.AppSettings["HisName"];
    }
}
