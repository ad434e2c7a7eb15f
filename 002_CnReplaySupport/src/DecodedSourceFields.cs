/*
 * Looks up decoded payload values by name, resolving each name through the payload's export-group
 * field descriptors when the payload is one. TryValue maps a property or export name to a
 * canonical property name, checks it was decoded, then reads it through the field's target
 * property or by reflection. Values walks the configured names, optionally followed by every
 * decoded property name, drops repeats by canonical name and filters by a type predicate.
 * References, Flags and Vectors all call Values with decoded names included and narrow its results
 * to one type.
 */
using System.Reflection;
using Replay.Models.Descriptors;
using Replay.Models.Net;
using Replay.Models.Unreal;

/// <summary>Reads exact source fields from the generated descriptors.</summary>
internal static class DecodedSourceFields
{
    internal static bool TryValue(IDecodedPayload payload, string name, out object? value)
    {
        var descriptor = payload as ExportGroupDescriptor;
        // A name matches a field by either its property name or its export name, and the first
        // match wins; without a descriptor or a match, the name is used unchanged.
        var field = descriptor?.Fields.FirstOrDefault(f => f.PropertyName == name || f.ExportName == name);
        var propertyName = field?.PropertyName ?? name;
        value = null;
        // Checking HasDecoded first makes an undecoded property return false instead of the
        // property's current default value.
        if (!payload.HasDecoded(propertyName))
        {
            return false;
        }

        // The descriptor's TargetProperty is preferred; otherwise a public property with that
        // exact name is found by reflection, and a missing one returns false.
        var property = field?.TargetProperty ?? payload.GetType().GetProperty(propertyName);
        if (property is null)
        {
            return false;
        }

        value = property.GetValue(payload);
        return true;
    }

    internal static IEnumerable<(string Name, object Value)> Values(
        IDecodedPayload payload,
        IEnumerable<string> configured,
        Func<object, bool> accepts,
        bool includeDecoded = false)
    {
        var descriptor = payload as ExportGroupDescriptor;
        // Repeats are keyed by canonical property name, so a configured export name and the same
        // property appearing again in DecodedProperties are yielded only once.
        var seen = new HashSet<string>(StringComparer.Ordinal);
        var names = includeDecoded
            ? configured.Concat(payload.DecodedProperties)
            : configured;
        foreach (var name in names)
        {
            var field = descriptor?.Fields.FirstOrDefault(f => f.PropertyName == name || f.ExportName == name);
            var propertyName = field?.PropertyName ?? name;
            if (seen.Contains(propertyName) || !TryValue(payload, name, out var value) || value is null || !accepts(value))
            {
                continue;
            }

            seen.Add(propertyName);
            // A configured name is reported as written; a name taken only from DecodedProperties
            // is reported by its field's export name if one matches, else as is.
            yield return (configured.Contains(name, StringComparer.Ordinal) ? name : field?.ExportName ?? name, value);
        }
    }

    internal static IEnumerable<(string Name, NetObjectReference Value)> References(
        IDecodedPayload payload,
        IEnumerable<string> configured) =>
        Values(payload, configured, value => value is NetObjectReference, includeDecoded: true)
            .Where(entry => entry.Name is not ("Owner" or "Instigator"))
            .Select(entry => (entry.Name, (NetObjectReference)entry.Value));

    internal static IEnumerable<(string Name, bool Value)> Flags(IDecodedPayload payload, IEnumerable<string> configured) =>
        Values(payload, configured, value => value is bool, includeDecoded: true)
            .Select(entry => (entry.Name, (bool)entry.Value));

    internal static IEnumerable<(string Name, FVector Value, bool Configured)> Vectors(
        IDecodedPayload payload,
        IEnumerable<string> configured)
    {
        var descriptor = payload as ExportGroupDescriptor;
        string Canonical(string name) => descriptor?.Fields
            .FirstOrDefault(f => f.PropertyName == name || f.ExportName == name)?.PropertyName ?? name;
        // Canonicalizing here sets the Configured flag whether a vector was configured by its
        // export name or its property name.
        var configuredSet = configured.Select(Canonical).ToHashSet(StringComparer.Ordinal);
        foreach (var entry in Values(payload, configured, value => value is FVector, includeDecoded: true))
        {
            // The canonical Position field is skipped.
            var canonical = Canonical(entry.Name);
            if (canonical == "Position")
            {
                continue;
            }

            yield return (entry.Name, (FVector)entry.Value, configuredSet.Contains(canonical));
        }
    }
}
