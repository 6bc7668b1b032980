// Stand-in for UnityEngine.JsonUtility (Unity engine), handed on to Newtonsoft.Json; Resources uses it to load
// a ScriptableObject from JSON. Like Unity's, it fills the serialized fields (public, or [SerializeField]), not properties.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
  public static class JsonUtility
  {
    class FieldsResolver : DefaultContractResolver
    {
      protected override List<MemberInfo> GetSerializableMembers(Type objectType)
      {
        List<MemberInfo> fields = new List<MemberInfo>();
        // Fields whose type is a class without [Serializable], and dictionaries, are filled here
        // too, unlike in Unity.
        for (Type t = objectType; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(ScriptableObject) && t != typeof(MonoBehaviour); t = t.BaseType)
          fields.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
            .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsNotSerialized));
        return fields;
      }
      protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
      {
        JsonProperty p = base.CreateProperty(member, memberSerialization);
        // Readonly fields are written too here, whereas Unity's serializer leaves them out.
        p.Readable = p.Writable = true;
        return p;
      }
    }

    static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings
    {
      ContractResolver = new FieldsResolver(),
      ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
      ObjectCreationHandling = ObjectCreationHandling.Replace,
    };

    public static void FromJsonOverwrite(string json, object objectToOverwrite) { JsonConvert.PopulateObject(json, objectToOverwrite, s_Settings); }
  }
}
