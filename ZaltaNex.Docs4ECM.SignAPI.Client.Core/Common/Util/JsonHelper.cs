using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace ZaltaNex.Docs4ECM.SignAPI.Client.Common.Util
{
    public static class JsonHelper
    {
        /// <summary>
        /// Reads a flat JSON object file into a dictionary of its keys and string values.
        /// </summary>
        public static Dictionary<string, string> GetKeyValuePairs(string path)
        {
            return JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path));
        }
    }
}
