// Stand-in for the BepInEx mod loader's plug-in API: the plug-in attributes, the base class that
// gives a plug-in its log and its .cfg file, the log itself and the config file.
using System.Globalization;
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin(string GUID, string Name, string Version) : Attribute
    {
        public string GUID { get; } = GUID;
        public string Name { get; } = Name;
        public string Version { get; } = Version;
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency(string DependencyGUID, BepInDependency.DependencyFlags Flags) : Attribute
    {
        public enum DependencyFlags { HardDependency = 1, SoftDependency = 2 }

        public string DependencyGUID { get; } = DependencyGUID;
        public DependencyFlags Flags { get; } = Flags;
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected ManualLogSource Logger { get; }

        /// <summary>
        /// BepInEx/config/&lt;GUID&gt;.cfg in the working folder.
        /// </summary>
        protected ConfigFile Config { get; }

        protected BaseUnityPlugin()
        {
            var info = GetType().GetCustomAttribute<BepInPlugin>()!;
            Logger = new ManualLogSource(info.Name);
            Config = new ConfigFile(Path.Combine("BepInEx", "config", info.GUID + ".cfg"));
        }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource(string sourceName)
    {
        public void LogInfo(object data) => Console.WriteLine($"[Info   :{sourceName}] {data}");
    }
}

namespace BepInEx.Configuration
{
    public class ConfigEntry<T>(T value)
    {
        public T Value { get; } = value;
    }

    /// <summary>
    /// A file of "[Section]" lines, "key = value" lines and "#" comments.
    /// </summary>
    public class ConfigFile
    {
        private readonly string path;
        private readonly Dictionary<(string section, string key), string> values = [];

        public ConfigFile(string configPath)
        {
            path = configPath;
            var section = "";
            foreach (var line in File.Exists(path) ? File.ReadAllLines(path) : [])
            {
                var text = line.Trim();
                if (text.StartsWith('[') && text.EndsWith(']'))
                {
                    section = text[1..^1];
                }
                else if (!text.StartsWith('#') && text.IndexOf('=') is var equals and > 0)
                {
                    values[(section, text[..equals].Trim())] = text[(equals + 1)..].Trim();
                }
            }
        }

        /// <summary>
        /// Reads the value from the file; a missing key is written to the file with its default.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            if (values.TryGetValue((section, key), out var text))
            {
                return new((T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture));
            }
            values[(section, key)] = Convert.ToString(defaultValue, CultureInfo.InvariantCulture)!;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path))!);
            File.AppendAllText(path, $"[{section}]\n## {description}\n{key} = {values[(section, key)]}\n\n");
            return new(defaultValue);
        }
    }
}
