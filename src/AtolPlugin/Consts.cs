/*
 * Shared constants: the config file name, the plugin folder names and the base address of the
 * fiscal service.
 */
namespace AtolPlugin
{
    public static class Consts
    {
        public const string ConfigFileName = "atol_config.json";
        public const string IikoPluginsFolderName = "Plugins";
        public const string PluginFolderName = "Resto.Front.Api.FpsPlugin";
        public const string AtolBaseUrl = "https://online.atol.ru";

    }
}
