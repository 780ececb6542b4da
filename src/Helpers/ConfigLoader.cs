/*
 * Loads the plugin settings by reading the JSON file at the configured path and deserializing it
 * into Config.
 */
using AtolPlugin.App.Models;
using Newtonsoft.Json;
using System.IO;

namespace AtolPlugin.App.Helpers
{
    internal static class ConfigLoader
    {
        /// <summary>
        /// загрузка конфигурации - File.ReadAllText и JsonConvert.DeserializeObject
        /// </summary>
        public static IConfig ConfigLoad()
        {
            var configPath = ConfigPathHelper.GetPath();
            if (File.Exists(configPath))
            {
                var configContent = File.ReadAllText(configPath);
                return JsonConvert.DeserializeObject<Config>(configContent);
            }

            // A missing file is an error, not a default config, and callers get a
            // FileNotFoundException naming the path.
            throw new FileNotFoundException($"File {configPath} not exists");
        }
    }
}
