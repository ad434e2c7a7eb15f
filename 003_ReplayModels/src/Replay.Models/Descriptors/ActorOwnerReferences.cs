/*
 * Reads owner, instigator and creator network GUIDs from a decoded payload by reflection. The
 * property lookups for each payload type are cached in a concurrent dictionary, so one type's
 * properties are found once and reused. A reference is kept only when the payload reports that
 * field as decoded and its GUID is nonzero.
 */
using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Runtime.CompilerServices;
using Replay.Models.Net;

namespace Replay.Models.Descriptors;

public readonly record struct ActorOwnerReferences(uint? Owner, uint? Instigator, uint? Creator)
{
    private sealed record FieldReaders(PropertyInfo? Owner, PropertyInfo? Instigator, PropertyInfo? Creator)
    {
        public static FieldReaders For(Type type) =>
            new(Find(type, OwnerField), Find(type, InstigatorField), Find(type, CreatorField));

        private static PropertyInfo? Find(Type type, string field)
        {
            var property = type.GetProperty(field);
            // Only a property typed NetObjectReference or its nullable form is accepted; any other
            // type gives null, so that slot always reads as absent.
            return property is not null &&
                   (property.PropertyType == typeof(NetObjectReference) || property.PropertyType == typeof(NetObjectReference?))
                ? property
                : null;
        }
    }

    private const string OwnerField = "Owner";
    private const string InstigatorField = "Instigator";
    /// <summary>
    /// The creator slot reads the property named CreatedByCharacter, not Creator.
    /// </summary>
    private const string CreatorField = "CreatedByCharacter";

    private static readonly ConcurrentDictionary<Type, FieldReaders> Readers = new();

    public bool IsEmpty => Owner is null && Instigator is null && Creator is null;

    public static ActorOwnerReferences Read(object? payload)
    {
        if (payload is not IDecodedPayload decoded)
        {
            // Any payload that is not an IDecodedPayload, null included, gives all three slots
            // null, so IsEmpty is true.
            return default;
        }

        // Under concurrent first use, GetOrAdd may run FieldReaders.For more than once, but only
        // one result is stored.
        var readers = Readers.GetOrAdd(payload.GetType(), FieldReaders.For);

        return new(
            Read(readers.Owner, OwnerField, decoded),
            Read(readers.Instigator, InstigatorField, decoded),
            Read(readers.Creator, CreatorField, decoded));
    }

    /// <summary>
    /// A GUID of 0 counts as absent; for example, a reference with NetGuid 0 gives null.
    /// </summary>
    private static uint? Read(PropertyInfo? property, string field, IDecodedPayload payload) =>
        property is not null && payload.HasDecoded(field) && property.GetValue(payload) is NetObjectReference reference && reference.NetGuid > 0
            ? reference.NetGuid
            : null;
}
