/*
 * Replaces the decoders for two replicated array fields so their raw bit payloads become
 * structured observations. Extend copies a descriptor catalog. It swaps inventory handle 26 for a
 * slot-modifier field, and it substitutes its own jammed-component descriptor with a jammer field
 * at handle 2. Both fields use ReceiverDecoder. At decode time the field's whole bit payload is
 * drained. DecodeArray then walks the index entries, ReadMembers reads each entry's tagged
 * members, and any format error falls back to a hex envelope.
 */
using System.Buffers.Binary;
using System.Reflection;
using Replay.Encoding.Archives;
using Replay.Models.Descriptors;
using Replay.Models.Enums;
using Replay.Models.Replay;
using Replay.Models.Telemetry;
using Replay.Unreal.Parsing;
using Replay.Unreal.Parsing.Properties;
using Replay.Valorant.Events;
using Replay.Valorant.Schema;

internal static class ReceiverFields
{
    internal const string Jammed = "/Script/ShooterGame.JammedCharacterComponent";
    internal const string Inventory = "/Script/ShooterGame.AresInventory";
    /// <summary>
    /// Handle is the wire tag minus one, and BitOffset is the archive position where the payload
    /// began. Value holds a net GUID for jammers or a byte for slot modifiers.
    /// </summary>
    internal sealed record Member(uint Handle, int BitCount, long BitOffset, uint Value);
    /// <summary>
    /// Index is zero-based, and one Delivery is kept per entry in wire order, so repeated writes to
    /// the same index each appear.
    /// </summary>
    internal sealed record Delivery(int Index, List<Member> Members);
    internal sealed record Slot(byte? TargetSlot, byte? AddedCompatibility);
    /// <summary>
    /// ExplicitClear is true only when the declared length is zero, while Hex and BitCount preserve
    /// the whole raw payload.
    /// </summary>
    internal sealed record Observation(string Kind, int DeclaredLength, object?[] Slots, List<Delivery> Deliveries, bool ExplicitClear, int BitCount, string Hex);
    private sealed class ReceiverDecoder(bool jammers) : IFieldDecoder, IFieldDecoderDescriptor
    {
        public Replay.Models.Descriptors.DecodedFieldValue Decode(ref FieldDecodeContext context, FBitArchive archive)
        {
            int bits = checked((int)archive.BitsRemaining);
            // All remaining bits are read before the range check, so the source archive is drained
            // even when the envelope path is taken.
            byte[] data = archive.ReadBits(bits).ToArray();
            // Payloads that are empty or over 65536 bits are not parsed, and only their size is
            // reported.
            if (bits <= 0 || bits > 65536) return Replay.Models.Descriptors.DecodedFieldValue.FromObject(new { bits, envelope = true });
            // Only format, read and overflow failures become a hex envelope; other exceptions
            // still propagate.
            try { return Replay.Models.Descriptors.DecodedFieldValue.FromObject(DecodeArray(ref context, data, bits, jammers)); }
            catch (Exception exception) when (exception is InvalidDataException or ArchiveReadException or OverflowException)
            { return Replay.Models.Descriptors.DecodedFieldValue.FromObject(new { bits, hex = Convert.ToHexStringLower(data), envelope = true }); }
        }
    }
    private static Observation DecodeArray(ref FieldDecodeContext context, byte[] data, int bits, bool jammers)
    {
        using var archive = new BitArchiveReader(data, bits);
        // The declared length sizes the slots array, so it is capped before allocation.
        int declared = checked((int)archive.ReadIntPacked());
        if (declared > 65536) throw new InvalidDataException("Receiver array length exceeds its native bound");
        var slots = new object?[declared];
        var order = new List<Delivery>();
        while (!archive.AtEnd)
        {
            uint entry = archive.ReadIntPacked();
            // A zero entry ends the array, and a nonzero entry is the target index plus one, so
            // entry 3 addresses slot 2.
            if (entry == 0)
            {
                // A single trailing byte is tolerated only if it decodes to a packed zero;
                // anything else left over fails EnsureFullyConsumed.
                if (archive.BitsRemaining == 8 && archive.ReadIntPacked() != 0) throw new InvalidDataException("Nonzero receiver array tail");
                archive.EnsureFullyConsumed("receiver array");
                return new(jammers ? "jammers" : "slot-modifiers", declared, slots, order, declared == 0, bits, Convert.ToHexStringLower(data));
            }
            int zero = checked((int)(entry - 1)); if (zero >= declared) throw new InvalidDataException("Invalid receiver array index");
            var members = ReadMembers(ref context, archive, jammers);
            // A jammer slot keeps only the last member's net GUID.
            if (jammers) slots[zero] = members[^1].Value;
            else
            {
                // Slot modifiers merge into any earlier value at this index, so a later entry
                // carrying only one member keeps the other field.
                var current = slots[zero] as Slot; byte? slot = current?.TargetSlot; byte? added = current?.AddedCompatibility;
                // Handle 27 (wire tag 28) sets the target slot, and the only other accepted
                // handle, 28, sets added compatibility.
                foreach (Member member in members) if (member.Handle == 27) slot = (byte)member.Value; else added = (byte)member.Value;
                slots[zero] = new Slot(slot, added);
            }
            order.Add(new(zero, members));
        }
        // Running out of bits without a zero entry is an error.
        throw new InvalidDataException("Missing receiver array terminator");
    }
    private static List<Member> ReadMembers(ref FieldDecodeContext context, FBitArchive archive, bool jammers)
    {
        var members = new List<Member>();
        while (!archive.AtEnd)
        {
            uint encoded = archive.ReadIntPacked();
            // A zero tag closes the member list, but the list must hold at least one member; an
            // empty list falls through to the error below.
            if (encoded == 0 && members.Count > 0) return members;
            if (encoded == 0) break;
            int bits = checked((int)archive.ReadIntPacked()); long start = archive.BitPosition;
            // Jammers accept only wire tag 4 with a nonempty payload, and slot modifiers accept
            // only tags 28 or 29 with exactly 8 bits.
            bool ordinaryPayload = jammers ? encoded == 4 && bits > 0 : (encoded is 28 or 29 && bits == 8);
            if (!ordinaryPayload) throw new InvalidDataException("Unrecognized receiver array member");
            var value = archive.ReadSubArchive(bits);
            uint decoded = jammers ? PrimitiveDecoders.ObjectNetGuid.Decode(ref context, value).ObjectReferenceValue.NetGuid : PrimitiveDecoders.Byte.Decode(ref context, value).ByteValue;
            // The sub-archive must be consumed exactly by its decoder, so a size mismatch is
            // rejected.
            value.EnsureFullyConsumed("receiver array member"); members.Add(new(encoded - 1, bits, start, decoded));
        }
        throw new InvalidDataException("Missing receiver array member or terminator");
    }
    internal static DescriptorCatalog Extend(DescriptorCatalog source)
    {
        var result = new DescriptorCatalog { PathAliasProvider = source.PathAliasProvider };
        foreach (var definition in source.ExportGroupDefinitions)
        {
            // Inventory groups are rewrapped, and any source definition for the jammed component
            // is dropped so only the one added below exists.
            if (definition.Baseline.Path == Inventory)
                result.Add(definition.Select(group => new InventoryDescriptor(group)));
            else if (definition.Baseline.Path != Jammed) result.Add(definition);
        }
        foreach (var definition in source.ClassNetCacheDefinitions) result.Add(definition);
        foreach (var association in source.SubobjectClassPaths) result.AddSubobjectClassPath(association.Key, association.Value);
        result.Add(new(Jammed, ExportCategory.Cosmetic | ExportCategory.Relevant | ExportCategory.Weapon | ExportCategory.Ability, ExportGroupKind.Component, FieldStreamGrammar.DescriptorOnly, null, null, [Field(2, "AuthActiveJammers", true)]));
        result.AddSubobjectClassPath("JammedCharacterComponent", Jammed);
        return result;
    }
    /// <summary>
    /// Keeps every inner field except handle 26, appends the slot-modifier field at that handle,
    /// and reuses the inner group's payload factory.
    /// </summary>
    private sealed class InventoryDescriptor(ExportGroupDescriptor inner) : ExportGroupDescriptor(inner.GroupPath, inner.Category, inner.GroupKind, inner.StableStreamGrammar, null, null, inner.Fields.Where(f => f.Handle != 26).Append(Field(26, "SlotModifiers", false)).ToArray())
    { public override object CreatePayloadInstance() => inner.CreatePayloadInstance(); }
    private static FieldDescriptor Field(uint handle, string export, bool jammers) => new()
    {
        Handle = handle,
        ExportName = export,
        PropertyName = export,
        Categories = ExportCategory.Cosmetic | ExportCategory.Relevant | ExportCategory.Weapon | ExportCategory.Ability,
        Decoder = new ReceiverDecoder(jammers),
    };
}
