namespace Replay.Models.Descriptors.Encoding;

/// <summary>The wire encoding that a field builder method chose; the reader resolves it to a decoder.</summary>
public sealed record FieldEncoding(string Name, Type? ElementType = null) : IFieldDecoderDescriptor
{
    public static readonly FieldEncoding ObjectNetGuid = new(nameof(ObjectNetGuid));
    public static readonly FieldEncoding Bool = new(nameof(Bool));
    public static readonly FieldEncoding Double = new(nameof(Double));
    public static readonly FieldEncoding FVector = new(nameof(FVector));
    public static readonly FieldEncoding NormalizedQuaternion = new(nameof(NormalizedQuaternion));

    public static FieldEncoding RepLayoutDynamicArray(Type elementType) => new(nameof(RepLayoutDynamicArray), elementType);
}
