/*
 * Serializes objects to strings and back, with generic and Type-based Deserialize overloads.
 */
namespace obtavia.mobile.Core.SerializationRelated;

public interface ISerializationManager
{
    string Serialize(object obj);
    T Deserialize<T>(string serializedObject);
    object Deserialize(string serializedObject, Type type);
}
