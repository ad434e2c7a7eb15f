// Stand-in for the maker's Replay.Unreal.Parsing (field and RPC decoders), written from its callers; see stubs/README.md.
using Replay.Encoding.Archives;
using Replay.Models.Descriptors;
using Replay.Models.Descriptors.Encoding;
using Replay.Models.Net;
using Replay.Models.Properties;
using Replay.Models.Unreal;

namespace Replay.Unreal.Parsing;

/// <summary>What decoders may look up while decoding: the paths of exported NetGUIDs, when the reader has them.</summary>
public struct FieldDecodeContext
{
    public IReadOnlyDictionary<uint, (string Path, uint Outer)>? NetGuids { get; init; }
}

/// <summary>Decodes one field from an archive that holds exactly that field's bits.</summary>
public interface IFieldDecoder
{
    DecodedFieldValue Decode(ref FieldDecodeContext context, FBitArchive archive);
}

/// <summary>Decodes a whole RPC parameter span, from its first bit (the property checksum bit).</summary>
public interface IRpcDecoder
{
    DecodedPayloadResult Decode(ref FieldDecodeContext context, FBitArchive archive);
}

public sealed class PrimitiveDecoder(DecodedFieldValueKind kind, Func<FBitArchive, FieldDecodeContext, object?> read) : IFieldDecoder, IFieldDecoderDescriptor
{
    public DecodedFieldValue Decode(ref FieldDecodeContext context, FBitArchive archive) => new(kind, read(archive, context));
}

/// <summary>The stand-in's wire encodings of single values; stubs/README.md lists them.</summary>
public static class PrimitiveDecoders
{
    public static readonly PrimitiveDecoder ObjectNetGuid = new(DecodedFieldValueKind.ObjectReference, (a, c) => Reference(a.ReadIntPacked(), c));
    public static readonly PrimitiveDecoder Bool = new(DecodedFieldValueKind.Bool, (a, _) => a.ReadBit());
    public static readonly PrimitiveDecoder Byte = new(DecodedFieldValueKind.Byte, (a, _) => a.ReadByte());
    public static readonly PrimitiveDecoder Int = new(DecodedFieldValueKind.Integer, (a, _) => a.ReadInt32());
    public static readonly PrimitiveDecoder UInt = new(DecodedFieldValueKind.Integer, (a, _) => a.ReadUInt32());
    public static readonly PrimitiveDecoder Packed = new(DecodedFieldValueKind.Integer, (a, _) => a.ReadIntPacked());
    public static readonly PrimitiveDecoder Float = new(DecodedFieldValueKind.Float, (a, _) => a.ReadSingle());
    public static readonly PrimitiveDecoder Double = new(DecodedFieldValueKind.Double, (a, _) => a.ReadDouble());
    public static readonly PrimitiveDecoder String = new(DecodedFieldValueKind.String, (a, _) => a.ReadString());
    public static readonly PrimitiveDecoder VectorDouble = new(DecodedFieldValueKind.Vector, (a, _) => Vector(a));
    public static readonly PrimitiveDecoder RotatorShort = new(DecodedFieldValueKind.Rotator, (a, _) => Rotator(a, ERotatorQuantization.ShortComponents));
    public static readonly PrimitiveDecoder NormalizedQuaternion = new(DecodedFieldValueKind.Quaternion, (a, _) => Quaternion(a));
    public static readonly PrimitiveDecoder Raw = new(DecodedFieldValueKind.String, (a, _) => Convert.ToHexStringLower(a.ReadBits(checked((int)a.BitsRemaining)).Span));
    public static readonly PrimitiveDecoder GameplayTag = new(DecodedFieldValueKind.GameplayTag, (a, _) => new FGameplayTag(a.ReadIntPacked(), a.ReadString()));

    /// <summary>Location as three doubles, then the rotation quantized as the actor's class replicates it.</summary>
    public static PrimitiveDecoder RepMovement(ERotatorQuantization quantization) =>
        new(DecodedFieldValueKind.RepMovement, (a, _) => new FRepMovement(Vector(a), Rotator(a, quantization)));

    /// <summary>The decoder of a field: its own, or the one behind the encoding its builder method chose.</summary>
    public static IFieldDecoder? For(FieldDescriptor field) => field.Decoder switch
    {
        IFieldDecoder decoder => decoder,
        FieldEncoding { ElementType: { } element } => RepLayoutArrayDecoders.DynamicArray(element),
        FieldEncoding encoding when encoding == FieldEncoding.ObjectNetGuid => ObjectNetGuid,
        FieldEncoding encoding when encoding == FieldEncoding.Bool => Bool,
        FieldEncoding encoding when encoding == FieldEncoding.Double => Double,
        FieldEncoding encoding when encoding == FieldEncoding.FVector => VectorDouble,
        FieldEncoding encoding when encoding == FieldEncoding.NormalizedQuaternion => NormalizedQuaternion,
        _ => null,
    };

    private static NetObjectReference Reference(uint guid, FieldDecodeContext context) =>
        new(guid, context.NetGuids is { } guids && guids.TryGetValue(guid, out var export) ? export.Path : null);

    private static FVector Vector(FBitArchive a) => new(a.ReadDouble(), a.ReadDouble(), a.ReadDouble());

    private static FQuat Quaternion(FBitArchive a)
    {
        var (x, y, z) = (a.ReadDouble(), a.ReadDouble(), a.ReadDouble());
        return new(x, y, z, Math.Sqrt(Math.Max(0, 1 - x * x - y * y - z * z)));
    }

    /// <summary>Exact: three floats. Short and byte components: per component a flag bit, then 16 or 8 bits when set.</summary>
    private static FRotator Rotator(FBitArchive a, ERotatorQuantization quantization)
    {
        if (quantization == ERotatorQuantization.Exact) return new(a.ReadSingle(), a.ReadSingle(), a.ReadSingle());
        var bits = quantization == ERotatorQuantization.ByteComponents ? 8 : 16;
        float Component() => a.ReadBit() ? a.ReadUInt(bits) * 360f / (1 << bits) : 0f;
        return new(Component(), Component(), Component());
    }
}

/// <summary>Handle-delimited fields: packed handle+1, packed bit count, the value's bits; a packed 0 ends them.</summary>
public static class RepLayoutFields
{
    /// <summary>
    /// Reads fields into <paramref name="payload"/>. <paramref name="resolve"/> finds a handle's field; a field that
    /// <paramref name="decodes"/> refuses is only read into <paramref name="fields"/> when <paramref name="capture"/> is set.
    /// Returns how many fields were set on the payload.
    /// </summary>
    public static int Read(ref FieldDecodeContext context, FBitArchive archive, ExportGroupDescriptor payload, Func<uint, FieldDescriptor?> resolve,
        Func<FieldDescriptor, bool> decodes, bool capture, List<DecodedReplayField> fields)
    {
        var count = 0;
        while (!archive.AtEnd)
        {
            var next = archive.ReadIntPacked();
            if (next == 0) break;
            var handle = next - 1;
            var value = archive.ReadSubArchive(checked((int)archive.ReadIntPacked()));
            if (resolve(handle) is not { } field || PrimitiveDecoders.For(field) is not { } decoder) continue;
            var enabled = decodes(field);
            if (!enabled && !capture) continue;
            var decoded = decoder.Decode(ref context, value);
            value.EnsureFullyConsumed(field.ExportName);
            fields.Add(new(handle, field.ExportName, decoded));
            if (!enabled) continue;
            PropertyValues.Assign(payload, field, decoded);
            count++;
        }

        return count;
    }

    /// <summary>Inside arrays and structs a field is sent under its pinned handle, else under its index among the fields.</summary>
    public static FieldDescriptor? Nested(ExportGroupDescriptor descriptor, uint handle) =>
        descriptor.Fields.FirstOrDefault(f => f.Handle == handle)
        ?? (handle < descriptor.Fields.Count && descriptor.Fields[(int)handle].Handle is null ? descriptor.Fields[(int)handle] : null);
}

public static class RepLayoutArrayDecoders
{
    public static DynamicArrayDecoder<T> DynamicArray<T>()
        where T : ExportGroupDescriptor<T>, new() => new DynamicArrayDecoder<T>();

    public static IFieldDecoder DynamicArray(Type elementType) =>
        (IFieldDecoder)Activator.CreateInstance(typeof(DynamicArrayDecoder<>).MakeGenericType(elementType))!;

    /// <summary>A struct value: its fields, as in a bunch, decoded into a fresh <typeparamref name="T"/>.</summary>
    public static StructDecoder<T> Struct<T>()
        where T : ExportGroupDescriptor<T>, new() => new StructDecoder<T>();

    /// <summary>
    /// Packed element count (at most 65536); per delivered element its packed index+1 and its fields, each ended by a
    /// packed 0; a packed 0 ends the elements, and when exactly 8 bits are then left they hold one more packed 0.
    /// Slots that were not delivered stay null.
    /// </summary>
    public sealed class DynamicArrayDecoder<T> : IFieldDecoder, IFieldDecoderDescriptor
        where T : ExportGroupDescriptor<T>, new()
    {
        public DecodedFieldValue Decode(ref FieldDecodeContext context, FBitArchive archive)
        {
            var size = archive.ReadIntPacked();
            if (size > 65536) throw new InvalidDataException($"Array of {size} elements exceeds its bound.");
            var elements = new T?[size];
            while (!archive.AtEnd)
            {
                var next = archive.ReadIntPacked();
                if (next == 0)
                {
                    if (archive.BitsRemaining == 8 && archive.ReadIntPacked() != 0) throw new InvalidDataException("Nonzero array tail.");
                    break;
                }

                if (next - 1 >= size) throw new InvalidDataException($"Array index {next - 1} outside {size} elements.");
                var element = (T)new T().CreatePayloadInstance();
                RepLayoutFields.Read(ref context, archive, element, handle => RepLayoutFields.Nested(element, handle), _ => true, false, []);
                elements[next - 1] = element;
            }

            return new(DecodedFieldValueKind.Array, elements);
        }
    }

    public sealed class StructDecoder<T> : IFieldDecoder, IFieldDecoderDescriptor
        where T : ExportGroupDescriptor<T>, new()
    {
        public DecodedFieldValue Decode(ref FieldDecodeContext context, FBitArchive archive)
        {
            var value = (T)new T().CreatePayloadInstance();
            RepLayoutFields.Read(ref context, archive, value, handle => RepLayoutFields.Nested(value, handle), _ => true, false, []);
            return new(DecodedFieldValueKind.Struct, value);
        }
    }
}
