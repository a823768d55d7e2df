// Plain stand-in for BepInEx: the plug-in attributes, the plug-in base class and its config file,
// which is BepInEx/config/<plug-in GUID>.cfg under the working folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Configuration;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public string GUID, Name, Version;
        public BepInPlugin(string GUID, string Name, string Version) { this.GUID = GUID; this.Name = Name; this.Version = Version; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute
    {
        [Flags] public enum DependencyFlags { HardDependency = 1, SoftDependency = 2 }
        /// <summary>
        /// The arguments are dropped here, so nothing checks that the named plug-in is present;
        /// BepInEx itself orders plug-ins by these dependencies and skips a plug-in whose hard
        /// dependency is missing.
        /// </summary>
        public BepInDependency(string DependencyGUID, DependencyFlags Flags = DependencyFlags.HardDependency) { }
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        public ConfigFile Config { get; }
        protected BaseUnityPlugin()
        {
            var plugin = GetType().GetCustomAttribute<BepInPlugin>();
            Config = new ConfigFile(Path.Combine(Directory.GetCurrentDirectory(), "BepInEx", "config", plugin.GUID + ".cfg"));
        }
    }
}

namespace BepInEx.Configuration
{
    public class ConfigDefinition
    {
        public string Section, Key;
        public ConfigDefinition(string section, string key) { Section = section; Key = key; }
    }

    public class ConfigDescription
    {
        public string Description;
        public ConfigDescription(string description) { Description = description; }
    }

    public class ConfigEntry<T>
    {
        public T Value { get; set; }
    }

    /// <summary>Settings by section and key: a value in the file wins, and a missing one is
    /// written with its default.</summary>
    public class ConfigFile
    {
        readonly string path;
        readonly Dictionary<(string, string), string> values = new Dictionary<(string, string), string>();
        readonly Dictionary<(string, string), string> descriptions = new Dictionary<(string, string), string>();

        public ConfigFile(string path)
        {
            this.path = path;
            string section = null;
            foreach (var line in File.Exists(path) ? File.ReadAllLines(path) : new string[0])
            {
                var text = line.Trim();
                if (text.StartsWith("[")) section = text.Trim('[', ']');
                else if (!text.StartsWith("#") && text.Contains("="))
                    values[(section, text.Substring(0, text.IndexOf('=')).Trim())] = text.Substring(text.IndexOf('=') + 1).Trim();
            }
        }

        static string Write(object value) => value is Vector2 v
            ? string.Format(CultureInfo.InvariantCulture, "{0}, {1}", v.x, v.y)
            : Convert.ToString(value, CultureInfo.InvariantCulture);

        static object Read(Type type, string text)
        {
            if (type != typeof(Vector2)) return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            var parts = text.Split(',').Select(p => float.Parse(p, CultureInfo.InvariantCulture)).ToArray();
            return new Vector2(parts[0], parts[1]);
        }

        /// <summary>
        /// Each call returns a new entry, and setting its Value neither writes the file nor reaches
        /// other entries for the key; BepInEx returns the one existing entry for a key that is
        /// already bound and saves when Value changes.
        /// </summary>
        public ConfigEntry<T> Bind<T>(ConfigDefinition configDefinition, T defaultValue, ConfigDescription configDescription = null)
        {
            var key = (configDefinition.Section, configDefinition.Key);
            descriptions[key] = configDescription?.Description;
            if (values.TryGetValue(key, out var text)) return new ConfigEntry<T> { Value = (T)Read(typeof(T), text) };
            values[key] = Write(defaultValue);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllLines(path, values.SelectMany(v => new[]
            {
                "[" + v.Key.Item1 + "]", "", "## " + (descriptions.TryGetValue(v.Key, out var d) ? d : ""), v.Key.Item2 + " = " + v.Value, "",
            }));
            return new ConfigEntry<T> { Value = defaultValue };
        }
    }
}
