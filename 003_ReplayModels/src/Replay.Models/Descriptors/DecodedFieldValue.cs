using Replay.Models.Net;
using Replay.Models.Unreal;

namespace Replay.Models.Descriptors;

public enum DecodedFieldValueKind
{
    None,
    Bool,
    Byte,
    Integer,
    Float,
    Double,
    String,
    ObjectReference,
    Vector,
    Rotator,
    Quaternion,
    RepMovement,
    GameplayTag,
    Array,
    Struct,
    /// <summary>Any other object, held as is in <see cref="DecodedFieldValue.ObjectValue"/>.</summary>
    Reference,
}

/// <summary>One decoded field value; the typed accessors read <see cref="ObjectValue"/>.</summary>
public readonly record struct DecodedFieldValue(DecodedFieldValueKind Kind, object? ObjectValue)
{
    public static DecodedFieldValue FromObject(object? value) => new(DecodedFieldValueKind.Reference, value);

    public bool BoolValue => ObjectValue is true;

    public byte ByteValue => ObjectValue is byte value ? value : default;

    public double DoubleValue => ObjectValue is double value ? value : default;

    public NetObjectReference ObjectReferenceValue => ObjectValue is NetObjectReference value ? value : default;

    public FVector VectorValue => ObjectValue is FVector value ? value : default;

    public FRotator RotatorValue => ObjectValue is FRotator value ? value : default;

    public FRepMovement RepMovementValue => ObjectValue is FRepMovement value ? value : default;
}

/// <summary>A field as it was read from a bunch: its handle, its export name and its value.</summary>
public sealed record DecodedReplayField(uint Handle, string? Name, DecodedFieldValue Value);

/// <summary>What an RPC decoder made of a whole parameter span.</summary>
public sealed record DecodedPayloadResult(object? Payload, int DecodedFieldCount, IReadOnlyList<DecodedReplayField> Fields);

/// <summary>The descriptor side of a field decoder: a decoder or an encoding that the reader resolves to one.</summary>
public interface IFieldDecoderDescriptor;

/// <summary>The descriptor side of a decoder that reads a whole RPC parameter span.</summary>
public interface IRpcDecoderDescriptor;
