// Stand-in for the engine's config files: named sections of named values kept as one XML file in the save folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Quasar.GameUtils.Storage;

namespace Quasar.GameUtils.Config
{
    /// <summary>A named value; its text form is what the file stores.</summary>
    public abstract partial class ConfigParameter
    {
        internal ConfigParameter(string name)
        {
            Name = name;
        }

        internal string Name { get; private set; }

        internal abstract string Text { get; set; }

        public static ConfigParameter CreateFloatParameter(string name, float value)
        {
            return new ConfigParameter<float>(name, value);
        }

        public static ConfigParameter CreateBoolParameter(string name, bool value)
        {
            return new ConfigParameter<bool>(name, value);
        }
    }

    public class ConfigParameter<T> : ConfigParameter
    {
        internal ConfigParameter(string name, T value)
            : base(name)
        {
            Value = value;
        }

        public T Value { get; set; }

        internal override string Text
        {
            get { return Convert.ToString(Value, CultureInfo.InvariantCulture); }
            set { Value = (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture); }
        }
    }

    public partial class ConfigSection
    {
        private readonly List<ConfigParameter> items = new List<ConfigParameter>();

        public ConfigSection(string name)
        {
            Name = name;
        }

        internal string Name { get; private set; }

        internal IList<ConfigParameter> Items
        {
            get { return items; }
        }

        public void AddItem(ConfigParameter item)
        {
            items.Add(item);
        }

        public ConfigParameter<T> GetItem<T>(string name)
        {
            foreach (ConfigParameter item in items)
            {
                if (item.Name == name)
                    return (ConfigParameter<T>)item;
            }
            throw new KeyNotFoundException("No config item " + name + " in section " + Name);
        }
    }

    /// <summary>Sound volume, music volume and vibration.</summary>
    public partial class GeneralConfigSection
    {
        private const string SOUND_VOLUME = "SoundVolume";
        private const string MUSIC_VOLUME = "MusicVolume";
        private const string VIBRATION = "Vibration";

        public GeneralConfigSection(float soundVolume, float musicVolume)
            : base("General")
        {
            AddItem(ConfigParameter.CreateFloatParameter(SOUND_VOLUME, soundVolume));
            AddItem(ConfigParameter.CreateFloatParameter(MUSIC_VOLUME, musicVolume));
            AddItem(ConfigParameter.CreateBoolParameter(VIBRATION, true));
        }

        public bool VibrationEnabled
        {
            get { return GetItem<bool>(VIBRATION).Value; }
            set { GetItem<bool>(VIBRATION).Value = value; }
        }

        /// <summary>Copies the live volumes and vibration setting into the stored items.</summary>
        protected internal override void Gather()
        {
            GetItem<float>(SOUND_VOLUME).Value = Quasar.Audio.SoundVolume;
            GetItem<float>(MUSIC_VOLUME).Value = Quasar.Audio.MusicVolume;
            VibrationEnabled = Quasar.Input.Gamepad.VibrationEnabled;
        }

        /// <summary>Sets the live volumes and vibration setting from the stored items.</summary>
        public override void Apply()
        {
            Quasar.Audio.SoundVolume = GetItem<float>(SOUND_VOLUME).Value;
            Quasar.Audio.MusicVolume = GetItem<float>(MUSIC_VOLUME).Value;
            Quasar.Input.Gamepad.VibrationEnabled = VibrationEnabled;
        }
    }

    /// <summary>A file in the save folder holding sections under one root element.</summary>
    public partial class ConfigFile
    {
        private readonly string fileName;
        private readonly string rootName;
        private readonly List<ConfigSection> sections = new List<ConfigSection>();

        public ConfigFile(string fileName, string rootName)
        {
            this.fileName = fileName;
            this.rootName = rootName;
        }

        public void AddItem(ConfigSection section)
        {
            sections.Add(section);
        }

        /// <summary>Gathers every section, then writes the file.</summary>
        public void Save()
        {
            foreach (ConfigSection section in sections)
                section.Gather();
            StorageManager.Instance.Exec(PlayerIndex.One, Write, null, StorageManager.IOType.Write);
        }

        /// <summary>Reads the file if there is one (values not in it keep their defaults), then applies every section.</summary>
        public void Load()
        {
            StorageManager.Instance.Exec(PlayerIndex.One, Read, null, StorageManager.IOType.Read);
            foreach (ConfigSection section in sections)
                section.Apply();
        }

        private void Write(StorageContainer container, object parameters)
        {
            if (container == null)
                return;
            XElement root = new XElement(rootName);
            foreach (ConfigSection section in sections)
            {
                XElement element = new XElement(section.Name);
                foreach (ConfigParameter item in section.Items)
                    element.SetAttributeValue(item.Name, item.Text);
                root.Add(element);
            }
            using (Stream stream = container.OpenFile(fileName, FileMode.Create))
                new XDocument(root).Save(stream);
        }

        private void Read(StorageContainer container, object parameters)
        {
            if (container == null || !container.FileExists(fileName))
                return;
            XDocument doc;
            try
            {
                using (Stream stream = container.OpenFile(fileName, FileMode.Open))
                    doc = XDocument.Load(stream);
            }
            catch (Exception)
            {
                return;
            }
            foreach (ConfigSection section in sections)
            {
                XElement element = doc.Root.Element(section.Name);
                if (element == null)
                    continue;
                foreach (ConfigParameter item in section.Items)
                {
                    XAttribute attribute = element.Attribute(item.Name);
                    if (attribute == null)
                        continue;
                    try
                    {
                        item.Text = attribute.Value;
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
    }
}
