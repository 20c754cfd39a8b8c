// Stand-in for Silverlight's System.IO.IsolatedStorage.IsolatedStorageSettings: the application's
// key/value settings, thread-safe, kept on disk in the phone's storage folder by Save() (the host
// also saves on Closing and Deactivated, as the phone does).
namespace System.IO.IsolatedStorage
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Xml;
    using System.Xml.Linq;

    public sealed class IsolatedStorageSettings : IDictionary<string, object>
    {
        private static IsolatedStorageSettings applicationSettings;

        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        private readonly object locker = new object();

        private IsolatedStorageSettings()
        {
        }

        /// <summary>The folder that holds the phone's storage; the host sets it (default: GALNETIX_PHONE_STORAGE, else a temp folder).</summary>
        public static string StorageRoot
        {
            get
            {
                var root = Environment.GetEnvironmentVariable("GALNETIX_PHONE_STORAGE");
                return string.IsNullOrEmpty(root) ? Path.Combine(Path.GetTempPath(), "galnetix-phone") : root;
            }
        }

        private static string SettingsFile
        {
            // The real class keeps its settings inside the application's isolated store. This stub
            // writes one XML file under StorageRoot, and every run that points at the same folder
            // shares it.
            get { return Path.Combine(StorageRoot, "__ApplicationSettings.xml"); }
        }

        public static IsolatedStorageSettings ApplicationSettings
        {
            get
            {
                lock (typeof(IsolatedStorageSettings))
                {
                    if (applicationSettings == null)
                    {
                        applicationSettings = new IsolatedStorageSettings();
                        applicationSettings.Load();
                    }

                    return applicationSettings;
                }
            }
        }

        /// <summary>Forgets the loaded settings, so the next access reads the disk again (a new start of the app).</summary>
        public static void Reset()
        {
            // The real class has no way to drop its loaded instance. Here the next
            // ApplicationSettings access builds a new instance from the file, so any change that
            // Save has not yet written is lost.
            lock (typeof(IsolatedStorageSettings))
            {
                applicationSettings = null;
            }
        }

        public object this[string key]
        {
            get
            {
                lock (locker)
                {
                    return values[key];
                }
            }

            set
            {
                lock (locker)
                {
                    values[key] = value;
                }
            }
        }

        public ICollection<string> Keys
        {
            get { lock (locker) { return values.Keys.ToList(); } }
        }

        public ICollection<object> Values
        {
            get { lock (locker) { return values.Values.ToList(); } }
        }

        public int Count
        {
            get { lock (locker) { return values.Count; } }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public void Add(string key, object value)
        {
            lock (locker)
            {
                values.Add(key, value);
            }
        }

        public bool Contains(string key)
        {
            lock (locker)
            {
                return values.ContainsKey(key);
            }
        }

        public bool ContainsKey(string key)
        {
            return Contains(key);
        }

        public bool Remove(string key)
        {
            lock (locker)
            {
                return values.Remove(key);
            }
        }

        public bool TryGetValue(string key, out object value)
        {
            lock (locker)
            {
                return values.TryGetValue(key, out value);
            }
        }

        public void Clear()
        {
            lock (locker)
            {
                values.Clear();
            }
        }

        /// <summary>Writes every setting that can be serialised to the storage folder.</summary>
        public void Save()
        {
            XElement root;
            lock (locker)
            {
                root = Write("Settings", values);
            }

            Directory.CreateDirectory(StorageRoot);
            root.Save(SettingsFile);
        }

        /// <summary>The values that can be serialised, one Setting each, under an element of the name (the phone keeps a tombstoned app's State so too).</summary>
        internal static XElement Write(string name, IEnumerable<KeyValuePair<string, object>> pairs)
        {
            var root = new XElement(name);
            foreach (var pair in pairs)
            {
                if (pair.Value == null)
                {
                    // A null is kept too: the key stays, as on the phone.
                    root.Add(new XElement("Setting", new XAttribute("Key", pair.Key)));
                    continue;
                }

                try
                {
                    var type = pair.Value.GetType();
                    var serializer = new DataContractSerializer(type);
                    var holder = new XDocument();
                    using (var writer = holder.CreateWriter())
                    {
                        serializer.WriteObject(writer, pair.Value);
                    }

                    root.Add(new XElement("Setting", new XAttribute("Key", pair.Key), new XAttribute("Type", type.AssemblyQualifiedName), holder.Root));
                }
                catch (Exception)
                {
                    // A value that cannot be serialised lives only as long as the process, as on the phone.
                }
            }

            return root;
        }

        /// <summary>Reads the values that Write wrote into the dictionary.</summary>
        internal static void Read(XElement root, IDictionary<string, object> into)
        {
            foreach (var setting in root.Elements("Setting"))
            {
                if (setting.Attribute("Type") == null)
                {
                    into[(string)setting.Attribute("Key")] = null;
                    continue;
                }

                try
                {
                    var type = Type.GetType((string)setting.Attribute("Type"), false);
                    if (type == null)
                    {
                        continue;
                    }

                    using (var reader = setting.Elements().First().CreateReader())
                    {
                        into[(string)setting.Attribute("Key")] = new DataContractSerializer(type).ReadObject(reader);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        private void Load()
        {
            if (File.Exists(SettingsFile))
            {
                Read(XDocument.Load(SettingsFile).Root, values);
            }
        }

        void ICollection<KeyValuePair<string, object>>.Add(KeyValuePair<string, object> item)
        {
            Add(item.Key, item.Value);
        }

        bool ICollection<KeyValuePair<string, object>>.Contains(KeyValuePair<string, object> item)
        {
            lock (locker)
            {
                return ((ICollection<KeyValuePair<string, object>>)values).Contains(item);
            }
        }

        void ICollection<KeyValuePair<string, object>>.CopyTo(KeyValuePair<string, object>[] array, int arrayIndex)
        {
            lock (locker)
            {
                ((ICollection<KeyValuePair<string, object>>)values).CopyTo(array, arrayIndex);
            }
        }

        bool ICollection<KeyValuePair<string, object>>.Remove(KeyValuePair<string, object> item)
        {
            lock (locker)
            {
                return ((ICollection<KeyValuePair<string, object>>)values).Remove(item);
            }
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            lock (locker)
            {
                return values.ToList().GetEnumerator();
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
