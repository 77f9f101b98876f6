using System.Text.Json;

namespace obtavia.mobile.Core.SerializationRelated;

/// <summary>
/// JSON with the web's naming rules, so the portal's camelCase bodies read into the shared DTOs.
/// </summary>
public class JsonSerializationManager : ISerializationManager
{
    private static readonly JsonSerializerOptions options = new(JsonSerializerDefaults.Web);

    public string Serialize(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);

    public T Deserialize<T>(string serializedObject) => JsonSerializer.Deserialize<T>(serializedObject, options)!;

    public object Deserialize(string serializedObject, Type type) => JsonSerializer.Deserialize(serializedObject, type, options)!;
}
