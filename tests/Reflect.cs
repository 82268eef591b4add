/*
 * Finds a field by name on a type or any of its base classes, whatever its access or static-ness,
 * and reads or writes it. This lets tests set state the game keeps private.
 */
using System;
using System.Reflection;

// Reaching the game's private fields from tests (static state that leaks between tests, serialized
// fields a scene would set).
public static class Reflect
{
    public const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;

    public static FieldInfo Field(Type type, string name)
    {
        // Walks the base types with DeclaredOnly because GetField does not return private fields
        // declared on base classes. The first match, nearest the type, wins.
        for (Type t = type; t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, Any | BindingFlags.DeclaredOnly);
            if (f != null)
            {
                return f;
            }
        }
        throw new MissingFieldException(type.Name, name);
    }

    public static void Set(object target, string name, object value) => Field(target.GetType(), name).SetValue(target, value);

    public static object Get(object target, string name) => Field(target.GetType(), name).GetValue(target);

    /// <summary>
    /// type lets the field be looked up on a type other than the target's runtime type.
    /// </summary>
    public static T Get<T>(object target, string name, Type type = null) => (T)Field(type ?? target.GetType(), name).GetValue(target);

    public static void SetStatic(Type type, string name, object value) => Field(type, name).SetValue(null, value);

    public static object GetStatic(Type type, string name) => Field(type, name).GetValue(null);
}
