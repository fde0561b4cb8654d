using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Quasaren.Minedex.PPT.Util
{
    public static class ConfigUtil
    {
        /// <summary>
        /// Reads config.json beside the add-in's assembly. Null when the file or the key is missing.
        /// </summary>
        public static object GetConfigValue(string key)
        {
            var path = Path.Combine(Path.GetDirectoryName(typeof(ConfigUtil).Assembly.Location), "config.json");
            if (!System.IO.File.Exists(path))
            {
                return null;
            }

            var config = JsonConvert.DeserializeObject<Dictionary<string, object>>(System.IO.File.ReadAllText(path));
            object value = null;
            config?.TryGetValue(key, out value);
            return value;
        }
    }
}
