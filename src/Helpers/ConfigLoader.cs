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
                var config = JsonConvert.DeserializeObject<Config>(configContent);

                return config;
            }

            throw new FileNotFoundException($"File {configPath} not exists");
        }
    }
}
