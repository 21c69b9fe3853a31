// Stand-in for the BepInEx mod loader: BaseUnityPlugin, BepInPlugin, Paths, the configuration
// files, the log sources, and the Chainloader that finds and starts the plug-ins.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
            this.Version = Version;
        }

        public string GUID { get; }

        public string Name { get; }

        public string Version { get; }
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            var info = GetType().GetCustomAttribute<BepInPlugin>();
            Config = new ConfigFile(Path.Combine(Paths.ConfigPath, info.GUID + ".cfg"), true);
            Logger = new ManualLogSource(info.Name);
        }

        public ConfigFile Config { get; }

        public ManualLogSource Logger { get; }
    }

    public static class Paths
    {
        public static string GameRootPath { get; internal set; }

        public static string BepInExRootPath => Path.Combine(GameRootPath, "BepInEx");

        public static string PluginPath => Path.Combine(BepInExRootPath, "plugins");

        public static string ConfigPath => Path.Combine(BepInExRootPath, "config");
    }
}

namespace BepInEx.Bootstrap
{
    public static class Chainloader
    {
        /// <summary>The assemblies in the folder that are built against the loader: the plug-ins.</summary>
        public static IEnumerable<Assembly> PluginAssemblies(string folder) =>
            Directory.GetFiles(folder, "*.dll")
                .Where(f => AssemblyName.GetAssemblyName(f).Name != "BepInEx")
                .Select(f => Assembly.Load(AssemblyName.GetAssemblyName(f)))
                .Where(a => a.GetReferencedAssemblies().Any(r => r.Name == "BepInEx"))
                .ToList();

        /// <summary>The loader's part: the game folder, the mod menu's floating window, then every
        /// [BepInPlugin] class of the assemblies added to one persistent loader object, each with its
        /// Config and Logger.</summary>
        public static GameObject Start(string gameRoot, IEnumerable<Assembly> assemblies)
        {
            Paths.GameRootPath = gameRoot;
            Directory.CreateDirectory(Paths.PluginPath);
            Directory.CreateDirectory(Paths.ConfigPath);
            var menu = new GameObject("CircularFloatingWindow");
            menu.AddComponent<CircularFloatingWindow>();
            UnityEngine.Object.DontDestroyOnLoad(menu);
            var manager = new GameObject("BepInEx_Manager");
            UnityEngine.Object.DontDestroyOnLoad(manager);
            var log = new ManualLogSource("BepInEx");
            // Plug-ins are added in the order their assemblies and types are found, with no
            // sorting by declared dependencies and no check for duplicate GUIDs; the real BepInEx
            // chainloader does both.
            foreach (var type in assemblies.SelectMany(a => a.GetTypes()))
            {
                var info = type.GetCustomAttribute<BepInPlugin>();
                if (info == null || !typeof(BaseUnityPlugin).IsAssignableFrom(type)) continue;
                log.LogInfo($"Loading [{info.Name} {info.Version}]");
                try
                {
                    manager.AddComponent(type);
                }
                catch (Exception e)
                {
                    log.LogError($"Error loading [{info.Name}]: {e}");
                }
            }
            log.LogInfo("Chainloader startup complete");
            return manager;
        }
    }
}

namespace BepInEx.Logging
{
    public enum LogLevel
    {
        None = 0,
        Fatal = 1,
        Error = 2,
        Warning = 4,
        Message = 8,
        Info = 16,
        Debug = 32,
        All = 63
    }

    public class ManualLogSource
    {
        public ManualLogSource(string sourceName)
        {
            SourceName = sourceName;
        }

        public string SourceName { get; }

        /// <summary>
        /// Writes straight to the console, while the real ManualLogSource raises a log event that
        /// registered listeners, such as the console and disk loggers, write out.
        /// </summary>
        public void Log(LogLevel level, object data) => Console.WriteLine($"[{level,-7}:{SourceName,10}] {data}");

        public void LogFatal(object data) => Log(LogLevel.Fatal, data);

        public void LogError(object data) => Log(LogLevel.Error, data);

        public void LogWarning(object data) => Log(LogLevel.Warning, data);

        public void LogMessage(object data) => Log(LogLevel.Message, data);

        public void LogInfo(object data) => Log(LogLevel.Info, data);

        public void LogDebug(object data) => Log(LogLevel.Debug, data);
    }
}

namespace BepInEx.Configuration
{
    public sealed class ConfigDefinition
    {
        public ConfigDefinition(string section, string key)
        {
            Section = section;
            Key = key;
        }

        public string Section { get; }

        public string Key { get; }
    }

    public abstract class ConfigEntryBase
    {
        protected ConfigEntryBase(ConfigDefinition definition, Type settingType, object defaultValue, string description)
        {
            Definition = definition;
            SettingType = settingType;
            DefaultValue = defaultValue;
            Description = description;
        }

        public ConfigDefinition Definition { get; }

        public Type SettingType { get; }

        public object DefaultValue { get; }

        public string Description { get; }

        public abstract object BoxedValue { get; set; }

        internal string GetSerializedValue() => Serialize(BoxedValue);

        internal static string Serialize(object value) =>
            value is bool b ? (b ? "true" : "false") : Convert.ToString(value, CultureInfo.InvariantCulture);

        /// <summary>
        /// A value that fails to parse is dropped silently here, while the real BepInEx logs a
        /// warning that names the setting.
        /// </summary>
        internal void SetSerializedValue(string value)
        {
            try
            {
                BoxedValue = SettingType.IsEnum
                    ? Enum.Parse(SettingType, value, true)
                    : Convert.ChangeType(value, SettingType, CultureInfo.InvariantCulture);
            }
            catch (Exception e) when (e is FormatException or ArgumentException or OverflowException)
            {
                // An unreadable value in the file leaves the default in place.
            }
        }
    }

    public sealed class ConfigEntry<T> : ConfigEntryBase
    {
        private T _value;

        private readonly ConfigFile _file;

        internal ConfigEntry(ConfigFile file, ConfigDefinition definition, T defaultValue, string description)
            : base(definition, typeof(T), defaultValue, description)
        {
            _file = file;
            _value = defaultValue;
        }

        public event EventHandler SettingChanged;

        public T Value
        {
            get => _value;
            set
            {
                if (Equals(_value, value)) return;
                _value = value;
                if (_file.SaveOnConfigSet) _file.Save();
                SettingChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public override object BoxedValue
        {
            get => Value;
            set => Value = (T)value;
        }
    }

    /// <summary>A settings file in BepInEx's format: values read back when bound, written by Save() and,
    /// while SaveOnConfigSet is on, whenever a set changes a value.</summary>
    public class ConfigFile
    {
        private readonly List<ConfigEntryBase> _entries = new();
        private readonly Dictionary<(string, string), string> _orphans = new();

        public ConfigFile(string configPath, bool saveOnInit)
        {
            ConfigFilePath = configPath;
            if (File.Exists(configPath)) Reload();
            else if (saveOnInit) Save();
        }

        public string ConfigFilePath { get; }

        public bool SaveOnConfigSet { get; set; } = true;

        /// <summary>
        /// Any T is accepted in this stub, while the real Bind throws an ArgumentException for a
        /// type that BepInEx's TOML type converter cannot handle.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description = null)
        {
            var existing = _entries.FirstOrDefault(e => e.Definition.Section == section && e.Definition.Key == key);
            if (existing != null) return (ConfigEntry<T>)existing;
            var entry = new ConfigEntry<T>(this, new ConfigDefinition(section, key), defaultValue, description);
            if (_orphans.Remove((section, key), out var stored))
                entry.SetSerializedValue(stored);
            _entries.Add(entry);
            Save();
            return entry;
        }

        public void Reload()
        {
            string section = "";
            foreach (var raw in File.ReadAllLines(ConfigFilePath))
            {
                var line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                    section = line[1..^1];
                else if (!line.StartsWith("#") && line.Contains('='))
                {
                    var key = line[..line.IndexOf('=')].Trim();
                    var value = line[(line.IndexOf('=') + 1)..].Trim();
                    var entry = _entries.FirstOrDefault(e => e.Definition.Section == section && e.Definition.Key == key);
                    if (entry != null) entry.SetSerializedValue(value);
                    else _orphans[(section, key)] = value;
                }
            }
        }

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigFilePath));
            var text = new System.Text.StringBuilder();
            foreach (var group in _entries.GroupBy(e => e.Definition.Section))
            {
                text.AppendLine($"[{group.Key}]").AppendLine();
                foreach (var entry in group)
                {
                    if (!string.IsNullOrEmpty(entry.Description))
                        foreach (var line in entry.Description.Split('\n'))
                            text.AppendLine("## " + line);
                    text.AppendLine($"# Setting type: {entry.SettingType.Name}");
                    text.AppendLine($"# Default value: {ConfigEntryBase.Serialize(entry.DefaultValue)}");
                    text.AppendLine($"{entry.Definition.Key} = {entry.GetSerializedValue()}").AppendLine();
                }
            }
            foreach (var ((section, key), value) in _orphans)
                text.AppendLine($"[{section}]").AppendLine($"{key} = {value}").AppendLine();
            File.WriteAllText(ConfigFilePath, text.ToString());
        }
    }
}
