namespace ELLEDEX.SaveLoad
{
    // Called by the SaveLoadManager right before serializing and right after deserializing a progression entry.
    public interface ICustomSerializationCallbackReceiver
    {
        /// <summary>
        /// This runs on every SaveProgressionData call, even when nothing is written to file.
        /// </summary>
        void OnBeforeCustomSerialize();
        void OnAfterCustomDeserialize();
    }
}
