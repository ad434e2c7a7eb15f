/*
 * Immutable records hold a per-field plan keyed by handle and checksum, bit spans with hex text,
 * and decoded parameters with a reason each. The descriptor class maps one reference property.
 */
using Replay.Unreal.Parsing;

internal sealed record NativeFieldPlan(uint Handle, string Name, uint CompatibleChecksum, string Kind);
internal sealed record NativeRpcPlan(string Path, NativeFieldPlan[] Fields, string TypeEvidence);
internal sealed record NativeSpan(uint Handle, long BitOffset, int BitCount, string Hex);
/// <summary>
/// Span is nullable, so a parameter can carry a name, kind and reason without a bit range.
/// </summary>
internal sealed record NativeParameter(NativeSpan? Span, string Name, string Kind, object? Value, bool Decoded, string Reason);
internal sealed record NativeParameters(int BitCount, string Hex, bool? PropertyChecksumBit, long ParsedBits, NativeParameter[] Parameters, bool AllPresentFieldsDecoded, string[] MissingFields, string? Error);
internal sealed class NativeReferenceElement : Replay.Models.Descriptors.ExportGroupDescriptor<NativeReferenceElement> {
    public override string Path => "/Vector/NativeReferenceArrayElement";
    public Replay.Models.Net.NetObjectReference? Reference { get; set; }
    /// <summary>
    /// Property handle 1 binds to Reference, read as an object net GUID under any export category.
    /// </summary>
    protected override void Configure() => AddPropertyHandle(1, "Reference", x => x.Reference, Replay.Models.Descriptors.ExportCategory.Any).ObjectNetGuid();
}
