/*
 * Assign puts a decoded value on the payload's target property by reflection, reshaping it with
 * Convert, then marks the property decoded.
 */
using System.Globalization;
using Replay.Models.Descriptors;

namespace Replay.Models.Properties;

/// <summary>Puts decoded field values on payload properties.</summary>
public static class PropertyValues
{
    /// <summary>Sets the value on the field's property, converted to the property's type, and marks the property decoded.</summary>
    public static void Assign(ExportGroupDescriptor payload, FieldDescriptor field, DecodedFieldValue value)
    {
        if (field.TargetProperty is { } property)
        {
            property.SetValue(payload, Convert(value.ObjectValue, property.PropertyType));
        }

        // The mark is made even without a TargetProperty, under the property name or else the
        // export name, so HasDecoded still reports the field.
        payload.MarkDecoded(field.PropertyName ?? field.ExportName);
    }

    public static object? Convert(object? value, Type type)
    {
        // For an int? property the target is int, so a boxed int passes through unchanged.
        var target = Nullable.GetUnderlyingType(type) ?? type;
        if (value is null || target.IsInstanceOfType(value))
        {
            return value;
        }

        // Converts element by element, recursively; for example, object[] {1L, 2L} for an int[]
        // property becomes a new int[] {1, 2}.
        if (target.IsArray && value is Array source)
        {
            var element = target.GetElementType()!;
            var copy = Array.CreateInstance(element, source.Length);
            for (var i = 0; i < source.Length; i++)
            {
                copy.SetValue(Convert(source.GetValue(i), element), i);
            }

            return copy;
        }

        // Enums go through Enum.ToObject. Any other type goes through Convert.ChangeType with the
        // invariant culture, which throws when no conversion exists.
        return target.IsEnum ? Enum.ToObject(target, value) : System.Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
    }
}
