using System.Collections;

/// <summary>
/// Data that saves itself to a Hashtable (written as JSON) and reads itself back, given the version
/// it was written with.
/// </summary>
public interface ISerializable
{
  Hashtable Serialize();
  void Deserialize(Hashtable serializedObject, int serializationVersion);
}
