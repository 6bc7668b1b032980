namespace PocketPonies.Utilities
{
    /// <summary>
    /// Keeps serialized data in step with what it describes.
    /// </summary>
    public static class ValidationUtilities
    {
        /// <summary>
        /// Resizes the array to length, keeping its values; new entries get the default value.
        /// </summary>
        public static void ValidateArray<T>(ref T[] array, int length, T defaultValue)
        {
            T[] validated = new T[length];
            for (int i = 0; i < length; ++i)
            {
                validated[i] = array != null && i < array.Length ? array[i] : defaultValue;
            }
            array = validated;
        }
    }
}
