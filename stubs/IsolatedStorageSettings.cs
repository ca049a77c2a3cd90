/*
 * Stand-in for the phone's System.IO.IsolatedStorage.IsolatedStorageSettings, for the build that
 * runs off the phone: a dictionary of settings that Save() writes to a file in the application's
 * isolated store and that the first use reads back, so the settings outlive the process.
 */
using System.Collections.Generic;
using System.Globalization;

namespace System.IO.IsolatedStorage
{
    public class IsolatedStorageSettings
    {
        private const string FileName = "ApplicationSettings";
        private static IsolatedStorageSettings applicationSettings;
        private Dictionary<string, object> values = new Dictionary<string, object>();

        public static IsolatedStorageSettings ApplicationSettings
        {
            get
            {
                if (applicationSettings == null)
                {
                    applicationSettings = new IsolatedStorageSettings();
                    applicationSettings.Load();
                }
                return applicationSettings;
            }
        }

        public object this[string key]
        {
            get { return values[key]; }
            set { values[key] = value; }
        }

        public bool Contains(string key)
        {
            return values.ContainsKey(key);
        }

        public void Add(string key, object value)
        {
            values.Add(key, value);
        }

        /// <summary>
        /// Writes each setting as its key, its type and its value in invariant text.
        /// </summary>
        public void Save()
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            using (BinaryWriter writer = new BinaryWriter(store.CreateFile(FileName)))
            {
                writer.Write(values.Count);
                foreach (KeyValuePair<string, object> pair in values)
                {
                    writer.Write(pair.Key);
                    writer.Write(pair.Value.GetType().FullName);
                    writer.Write(Convert.ToString(pair.Value, CultureInfo.InvariantCulture));
                }
            }
        }

        private void Load()
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!store.FileExists(FileName))
                {
                    return;
                }
                using (BinaryReader reader = new BinaryReader(store.OpenFile(FileName, FileMode.Open)))
                {
                    int count = reader.ReadInt32();
                    for (int i = 0; i < count; i++)
                    {
                        string key = reader.ReadString();
                        Type type = Type.GetType(reader.ReadString());
                        values[key] = Convert.ChangeType(reader.ReadString(), type, CultureInfo.InvariantCulture);
                    }
                }
            }
        }
    }
}
