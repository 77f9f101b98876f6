using System.Reflection;

namespace obtavia.mobile.Core.ExtensionMethods;

public static class ObjectExtensions
{
    /// <summary>
    /// Sets a private instance field declared on the object's type or one of its base types.
    /// </summary>
    public static void SetPrivateField(this object source, string fieldName, object value)
    {
        for (var type = source.GetType(); type is not null; type = type.BaseType)
        {
            var field = type.GetField(fieldName, BindingFlags.Instance | BindingFlags.NonPublic);
            if (field is not null)
            {
                field.SetValue(source, value);
                return;
            }
        }

        throw new MissingFieldException(source.GetType().Name, fieldName);
    }
}
