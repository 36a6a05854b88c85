// Stand-in for the BepInEx mod loader: plug-in attributes, BaseUnityPlugin (Config, Logger, Info),
// the chainloader that finds [BepInPlugin] classes and starts them, a ConfigFile that writes and
// reads a real .cfg file, and log sources whose lines are kept.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BepInPlugin : Attribute
    {
        public string GUID { get; }
        public string Name { get; }
        public string Version { get; }
        public BepInPlugin(string GUID, string Name, string Version) { this.GUID = GUID; this.Name = Name; this.Version = Version; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class BepInDependency : Attribute
    {
        public enum DependencyFlags { HardDependency = 1, SoftDependency = 2 }
        public string DependencyGUID { get; }
        public DependencyFlags Flags { get; }
        public BepInDependency(string DependencyGUID, DependencyFlags Flags = DependencyFlags.HardDependency) { this.DependencyGUID = DependencyGUID; this.Flags = Flags; }
    }

    public class PluginInfo
    {
        public BepInPlugin Metadata { get; internal set; }
        public string Location { get; internal set; }
        public BaseUnityPlugin Instance { get; internal set; }
    }

    /// <summary>
    /// ConfigPath here lies under the system temp folder, whereas BepInEx points it at the config
    /// folder of its own install inside the game directory.
    /// </summary>
    public static class Paths
    {
        /// <summary>The host's config folder; each plug-in's file is &lt;GUID&gt;.cfg in it.</summary>
        public static string ConfigPath = Path.Combine(Path.GetTempPath(), "BepInEx", "config");
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        public ConfigFile Config { get; }
        public ManualLogSource Logger { get; }
        public PluginInfo Info { get; }

        protected BaseUnityPlugin()
        {
            var meta = GetType().GetCustomAttribute<BepInPlugin>();
            Info = Bootstrap.Chainloader.PluginInfos[meta.GUID];
            Logger = BepInEx.Logging.Logger.CreateLogSource(meta.Name);
            Config = new ConfigFile(Path.Combine(Paths.ConfigPath, meta.GUID + ".cfg"), true);
        }
    }
}

namespace BepInEx.Bootstrap
{
    public static class Chainloader
    {
        public static Dictionary<string, PluginInfo> PluginInfos { get; } = new Dictionary<string, PluginInfo>();
        static GameObject managerObject;

        /// <summary>Starts every [BepInPlugin] class of the assembly: records its GUID, then puts it on
        /// the manager object, where Unity calls its Awake.</summary>
        public static void LoadPlugins(Assembly assembly)
        {
            // Dependencies are ignored here: plug-ins start in GetTypes order. There is no
            // BepInDependency sorting, and no skipping of a plug-in whose hard dependency is
            // missing, as the BepInEx chainloader does.
            foreach (var type in assembly.GetTypes().Where(t => typeof(BaseUnityPlugin).IsAssignableFrom(t) && !t.IsAbstract)) LoadPlugin(type);
        }

        public static void LoadPlugin(Type type)
        {
            var meta = type.GetCustomAttribute<BepInPlugin>();
            if (meta == null || PluginInfos.ContainsKey(meta.GUID)) return;
            var info = new PluginInfo { Metadata = meta, Location = type.Assembly.Location };
            PluginInfos[meta.GUID] = info;
            if (managerObject == null)
            {
                managerObject = new GameObject("BepInEx_Manager");
                UnityEngine.Object.DontDestroyOnLoad(managerObject);
            }
            info.Instance = (BaseUnityPlugin)managerObject.AddComponent(type);
        }
    }
}

namespace BepInEx.Logging
{
    /// <summary>
    /// Only four levels exist here; BepInEx also defines None, Fatal, Message and All.
    /// ManualLogSource below has no LogWarning, LogMessage or LogFatal.
    /// </summary>
    public enum LogLevel { Error = 2, Warning = 4, Info = 16, Debug = 32 }

    public class ManualLogSource
    {
        public string SourceName { get; }
        public ManualLogSource(string sourceName) { SourceName = sourceName; }
        public void Log(LogLevel level, object data)
        {
            string line = $"[{level,-7}:{SourceName,10}] {data}";
            Logger.lines.Add((level, SourceName, data?.ToString()));
            if (level <= LogLevel.Warning) Console.Error.WriteLine(line); else Console.WriteLine(line);
        }
        public void LogDebug(object data) => Log(LogLevel.Debug, data);
        public void LogInfo(object data) => Log(LogLevel.Info, data);
        public void LogError(object data) => Log(LogLevel.Error, data);
    }

    public static class Logger
    {
        /// <summary>Every line logged, so a host or test can read what was said.</summary>
        public static readonly List<(LogLevel level, string source, string message)> lines = new List<(LogLevel, string, string)>();
        public static ManualLogSource CreateLogSource(string sourceName) => new ManualLogSource(sourceName);
    }
}

namespace BepInEx.Configuration
{
    public struct KeyboardShortcut
    {
        public KeyCode MainKey { get; }
        public IEnumerable<KeyCode> Modifiers { get; }
    }

    public class ConfigDefinition
    {
        public string Section { get; }
        public string Key { get; }
        public ConfigDefinition(string section, string key) { Section = section; Key = key; }
    }

    public class ConfigDescription
    {
        public string Description { get; }
        public ConfigDescription(string description) { Description = description; }
    }

    public abstract class ConfigEntryBase
    {
        public ConfigFile ConfigFile { get; internal set; }
        public ConfigDefinition Definition { get; internal set; }
        public ConfigDescription Description { get; internal set; }
        public abstract Type SettingType { get; }
        public object DefaultValue { get; internal set; }
        public abstract object BoxedValue { get; }
    }

    public sealed class ConfigEntry<T> : ConfigEntryBase
    {
        T value;
        public override Type SettingType => typeof(T);
        public override object BoxedValue => value;
        public T Value
        {
            get => value;
            // Every set writes the whole file and raises no SettingChanged event. In BepInEx the
            // save depends on SaveOnConfigSet, and listeners are told of the change.
            set
            {
                this.value = value;
                ConfigFile.Save();
            }
        }
        internal void Load(T v) => value = v;
    }

    /// <summary>A .cfg file: "[Section]", "## description" comments and "Key = value" lines. A value that
    /// does not parse keeps the default.</summary>
    public class ConfigFile
    {
        readonly string path;
        readonly Dictionary<(string, string), string> fileValues = new Dictionary<(string, string), string>();
        readonly List<ConfigEntryBase> entries = new List<ConfigEntryBase>();

        /// <summary>
        /// saveOnInit is ignored here, so nothing is written until the first Bind; BepInEx saves
        /// the file in the constructor when saveOnInit is true.
        /// </summary>
        public ConfigFile(string configPath, bool saveOnInit)
        {
            path = configPath;
            if (File.Exists(path))
            {
                string section = "";
                foreach (string raw in File.ReadAllLines(path))
                {
                    string line = raw.Trim();
                    if (line.StartsWith("#") || line.Length == 0) continue;
                    if (line.StartsWith("[") && line.EndsWith("]")) { section = line.Substring(1, line.Length - 2); continue; }
                    int eq = line.IndexOf('=');
                    if (eq > 0) fileValues[(section, line.Substring(0, eq).Trim())] = line.Substring(eq + 1).Trim();
                }
            }
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description) =>
            Bind(section, key, defaultValue, new ConfigDescription(description));

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription description)
        {
            var existing = entries.OfType<ConfigEntry<T>>().FirstOrDefault(e => e.Definition.Section == section && e.Definition.Key == key);
            if (existing != null) return existing;
            var entry = new ConfigEntry<T> { ConfigFile = this, Definition = new ConfigDefinition(section, key), Description = description, DefaultValue = defaultValue };
            entry.Load(fileValues.TryGetValue((section, key), out var text) && TryParse(text, out T parsed) ? parsed : defaultValue);
            entries.Add(entry);
            Save();
            return entry;
        }

        static bool TryParse<T>(string text, out T value)
        {
            try
            {
                value = typeof(T).IsEnum ? (T)Enum.Parse(typeof(T), text) : (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception) { value = default; return false; }
        }

        static string Format(object value) => Convert.ToString(value, CultureInfo.InvariantCulture);

        public void Save()
        {
            var text = new StringBuilder();
            var unbound = fileValues.Where(f => !entries.Exists(e => (e.Definition.Section, e.Definition.Key) == f.Key)).ToList();
            foreach (string section in entries.Select(e => e.Definition.Section).Concat(unbound.Select(f => f.Key.Item1)).Distinct())
            {
                text.Append('[').Append(section).Append("]\n\n");
                foreach (var f in unbound.Where(f => f.Key.Item1 == section)) text.Append(f.Key.Item2).Append(" = ").Append(f.Value).Append("\n\n");
                foreach (var e in entries.Where(e => e.Definition.Section == section))
                {
                    foreach (string line in (e.Description?.Description ?? "").Split('\n')) text.Append("## ").Append(line).Append('\n');
                    text.Append("# Setting type: ").Append(e.SettingType.Name).Append('\n');
                    text.Append("# Default value: ").Append(Format(e.DefaultValue)).Append('\n');
                    text.Append(e.Definition.Key).Append(" = ").Append(Format(e.BoxedValue)).Append("\n\n");
                }
            }
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text.ToString());
        }
    }
}
