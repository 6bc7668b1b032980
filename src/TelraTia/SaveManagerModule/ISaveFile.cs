namespace TelraTia.SaveManagerModule
{
    /// <summary>
    /// A key/value save file: values are kept in memory and written by Save().
    /// </summary>
    public interface ISaveFile
    {
        void Save();
        void Save(string key, object value);
        /// <summary>
        /// The value under the key when it was saved as a T, else the default.
        /// </summary>
        T Load<T>(string key, T defaultValue);
        bool ContainsKey(string key);
        void Remove(string key);
    }
}
