using System.Collections;

/// <summary>
/// An object that writes itself to a Hashtable (the game's JSON form) and reads itself back.
/// </summary>
public interface ISerializable
{
    Hashtable Serialize();

    void Deserialize(Hashtable serializedObject, int serializationVersion);
}
