using System;

/// <summary>
/// The arguments of one KoEvents dispatch, read back by position.
/// </summary>
public class EventParamsInfo
{
    private readonly object[] parameters;

    public EventParamsInfo(params object[] eventParams)
    {
        parameters = eventParams ?? new object[0];
    }

    public EventParamsInfo() : this(new object[0])
    {
    }

    /// <summary>
    /// A missing index or a null value gives default(T); numbers and enums convert to the asked
    /// type (an int read as float); any other mismatch throws InvalidCastException.
    /// </summary>
    public T GetObjectAtIndex<T>(int index)
    {
        if (index < 0 || index >= parameters.Length || parameters[index] == null)
        {
            return default(T);
        }

        object value = parameters[index];

        if (value is T)
        {
            return (T)value;
        }

        Type type = typeof(T);

        if (value is IConvertible && (type.IsPrimitive || type.IsEnum))
        {
            return type.IsEnum ? (T)Enum.ToObject(type, value) : (T)Convert.ChangeType(value, type);
        }

        return (T)value;
    }
}
