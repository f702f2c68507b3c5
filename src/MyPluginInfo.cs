/*
 * Identifier, display name and version constants that register the BepInEx plugin and name its
 * Harmony instance.
 */
namespace ScrapValueDetector
{
    public static class MyPluginInfo
    {
        public const string PLUGIN_GUID = "Wellenor.ScrapValueDetector";
        public const string PLUGIN_NAME = "ScrapValueDetector";
        public const string PLUGIN_VERSION = "6.7.81";
    }
}
