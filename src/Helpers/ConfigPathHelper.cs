/*
 * Builds the config file path by joining the host's configs directory with the fixed config file
 * name.
 */
using System.IO;

namespace AtolPlugin.App.Helpers
{
    internal class ConfigPathHelper
    {
        /// <summary>
        /// конкатенация пути конфигурации
        /// </summary>
        public static string GetPath()
        {
            return Path.Combine(PluginContext.Integration.GetConfigsDirectoryPath(), Consts.ConfigFileName);
        }
    }
}
