using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace TechRevitPlugins
{
    /// <summary>
    /// Values shared by every window: the service address, the signed-in user and the chosen tenant.
    /// </summary>
    public static class Config
    {
        public static string ServiceUrl = Properties.Settings.Default.ServiceUrl;
        public static string UserToken = "";
        public static string UserName = "";
        public static string UserID = "";
        public static string ID = "";
        public static string TenantID = "";
        public static string OrgId = "";
        public static string ProjectID = "";
        /// <summary>
        /// The add-in assembly's folder, ending with a separator.
        /// </summary>
        public static string ModuleDirectory = Path.GetDirectoryName(typeof(Config).Assembly.Location) + Path.DirectorySeparatorChar;
        public static string BIMTempPath = Path.Combine(Path.GetTempPath(), "TechRevit") + Path.DirectorySeparatorChar;
        /// <summary>
        /// recent.json in memory, keyed by the time each family was last used.
        /// </summary>
        public static Dictionary<string, JObject> RecentFamilyData = new Dictionary<string, JObject>();
    }
}
