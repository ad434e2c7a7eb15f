/*
 * Checks an RPC's native field plan against a JSON schema, then walks a hex-encoded bit span as a
 * series of packed handle and length records. Each record whose handle is in the plan is decoded
 * with a kind-specific reader; records with other handles are kept only as raw spans. Bind
 * produces the plan that Decode looks up; a null plan still yields a list of unbound raw spans.
 * Each field is decoded from its own reader over exactly its bits, so a bad field fails alone and
 * the outer walk goes on.
 */
using System.Text.Json;
using Replay.Encoding.Archives;
using Replay.Unreal.Parsing;

/// <summary>Bind a method's proven native serializer fields, then decode the RPC raw span from
/// BitReader's current bit only. Sparse/delta values carry their raw spans and remain rows.</summary>
internal static class NativeRpcParameters
{
    /// <summary>
    /// Upper bound on the raw span Decode accepts, checked before any bytes are parsed.
    /// </summary>
    const int MaxBits = 32768;
    static BitArchiveReader Reader(string hex, int bits) => new(Convert.FromHexString(hex), bits);
    static object Ref(uint n) => new { kind = "reference", netGuid = n };

    public static NativeRpcPlan? Bind(JsonElement nativeSchema, NativeRpcPlan plan)
    {
        // A schema for a different path binds nothing and returns null.
        if (nativeSchema.GetProperty("pathName").GetString() != plan.Path) return null;
        var fields = nativeSchema.GetProperty("fields").EnumerateArray().ToArray();
        // A plan field survives only if a single schema field matches its handle, name and
        // checksum together.
        var bound = plan.Fields.Where(p => fields.Any(f => f.GetProperty("handle").GetUInt32() == p.Handle && f.GetProperty("name").GetString() == p.Name && f.GetProperty("compatibleChecksum").GetUInt32() == p.CompatibleChecksum)).ToArray();
        // Object arrays are dropped unless at least one array-inner-object field also bound.
        if (plan.Fields.Any(p => p.Kind == "object-array") && !bound.Any(p => p.Kind == "array-inner-object")) {
            bound = bound.Where(p => p.Kind != "object-array").ToArray();
        }
        // Returns null rather than an empty plan when nothing bound.
        return bound.Length == 0 ? null : plan with { Fields = bound };
    }

    public static NativeParameters Decode(NativeRpcPlan? plan, int bits, string hex)
    {
        // The hex must hold whole bytes for the bit count; for example, 9 bits need (9+7)/8 = 2
        // bytes, which is 4 hex characters.
        if (bits < 0 || bits > MaxBits || hex.Length != ((bits + 7) / 8) * 2) throw new InvalidDataException("RPC raw span outside budget/length");
        using var bit = Reader(hex, bits);
        var result = new List<NativeParameter>();
        bool? bunch = null;
        string? failure = null;
        try {
            // The first bit is kept as the bunch flag; it stays null for an empty span.
            if (!bit.AtEnd) bunch = bit.ReadBit();
            while (!bit.AtEnd) {
                // A lone final bit cannot start a record, so it is skipped as padding.
                if (bit.BitsRemaining == 1) { bit.SkipBits(1); break; }
                // Handles are sent plus one so that 0 can end the list; a packed 3 means handle 2.
                uint h = bit.ReadIntPacked(); if (h == 0) break; uint handle = h - 1;
                int n = checked((int)bit.ReadIntPacked()); long pos = bit.BitPosition; var raw = bit.ReadBits(n);
                var span = new NativeSpan(handle, pos, n, Convert.ToHexStringLower(raw.Span));
                var field = plan?.Fields.FirstOrDefault(p => p.Handle == handle);
                // The length is already known, so an unbound field is stored raw and the walk
                // continues.
                if (field is null) { result.Add(new(span, null, null, null, false, "unbound-native-field")); continue; }
                try {
                    using var fb = Reader(span.Hex, n); var ctx = new FieldDecodeContext();
                    object? value = ReadValue(field.Kind, ref ctx, fb);
                    // Any bits left inside the field's own span make the field undecoded.
                    fb.EnsureFullyConsumed("native parameter " + field.Name);
                    result.Add(new(span, field.Name, field.Kind, value, true, null));
                } catch (Exception e) when (e is ArchiveReadException or InvalidDataException or OverflowException or InvalidOperationException) { result.Add(new(span, field.Name, field.Kind, null, false, e.GetType().Name + ": " + e.Message)); }
            }
            // A zero terminator read before the end leaves the remaining bits unread and marks a
            // failure.
            if (!bit.AtEnd) failure = "unread-trailing-bits";
        } catch (Exception e) when (e is ArchiveReadException or InvalidDataException or OverflowException) { failure = e.GetType().Name + ": " + e.Message; }
        var present = result.Where(x => x.Decoded).Select(x => x.Span.Handle).ToHashSet();
        // Complete only with a plan, no failure and every record decoded; missing lists plan
        // fields never decoded, leaving out array-inner-object entries.
        return new(bits, hex, bunch, bit.BitPosition, result.ToArray(), plan is not null && failure is null && result.All(x => x.Decoded), plan?.Fields.Where(f => f.Kind != "array-inner-object" && !present.Contains(f.Handle)).Select(f => f.Name).ToArray() ?? [], failure);
    }

    /// <summary>
    /// An unknown kind throws InvalidDataException, which Decode catches for that field.
    /// </summary>
    static object? ReadValue(string kind, ref FieldDecodeContext context, Replay.Encoding.Archives.FBitArchive f) => kind switch {
        "rotator-short" => Rotator(PrimitiveDecoders.RotatorShort.Decode(ref context, f).RotatorValue),
        "bool" => PrimitiveDecoders.Bool.Decode(ref context, f).BoolValue,
        "object" => Ref(PrimitiveDecoders.ObjectNetGuid.Decode(ref context, f).ObjectReferenceValue.NetGuid),
        "double" => PrimitiveDecoders.Double.Decode(ref context, f).DoubleValue,
        "object-array" => ReadReferenceArray(ref context, f),
        "quaternion-normalized" => Quaternion((Replay.Models.Unreal.FQuat)PrimitiveDecoders.NormalizedQuaternion.Decode(ref context, f).ObjectValue!),
        "vector-double" => Vector(PrimitiveDecoders.VectorDouble.Decode(ref context, f).VectorValue),
        _ => throw new InvalidDataException("unimplemented proven reader: " + kind) };

    /// <summary>
    /// The rotator values are passed through unchanged; the scale field is emitted as 360/65536,
    /// about 0.0055.
    /// </summary>
    static object Rotator(Replay.Models.Unreal.FRotator r) => new { kind = "rotator", pitch = r.Pitch, yaw = r.Yaw, roll = r.Roll, unit = "degree", scale = 360.0 / 65536.0, convention = "native-control-rotation-Pitch-Yaw-Roll", semantic = "not-established", semanticResolved = false };

    static object Quaternion(Replay.Models.Unreal.FQuat q) => new { kind = "quaternion", x = q.X, y = q.Y, z = q.Z, w = q.W, normalized = true };

    static object Vector(Replay.Models.Unreal.FVector v) => new { kind = "vector", x = v.X, y = v.Y, z = v.Z, unit = "unspecified" };

    static object ReadReferenceArray(ref FieldDecodeContext context, Replay.Encoding.Archives.FBitArchive f)
    {
        long start = f.BitPosition;
        // The dense decoder runs first to get the elements and its end position, then the stream
        // is rewound and read again by hand.
        var whole = RepLayoutArrayDecoders.DynamicArray<NativeReferenceElement>().Decode(ref context, f);
        var elements = (NativeReferenceElement?[])whole.ObjectValue!;
        long after = f.BitPosition;
        f.SeekBits(start);
        uint size = f.ReadIntPacked();
        if (size > 65536) throw new InvalidDataException("array element budget");
        var values = new List<object?>();
        while (!f.AtEnd)
        {
            uint key = f.ReadIntPacked();
            if (key == 0)
            {
                // A zero key ends the deliveries, unless exactly 8 bits remain and they pack to a
                // nonzero value.
                if (f.BitsRemaining != 8 || f.ReadIntPacked() == 0) break;
                throw new InvalidDataException("array tail");
            }
            // Keys are indices plus one; an index must be below the declared size.
            uint index = checked(key - 1); if (index >= size) throw new InvalidDataException("array index");
            var raws = new List<NativeSpan>();
            while (!f.AtEnd)
            {
                uint delivery = f.ReadIntPacked(); if (delivery == 0) break;
                int bits = checked((int)f.ReadIntPacked()); long pos = f.BitPosition; var raw = f.ReadBits(bits);
                // The bits are read before this check, so delivery codes other than 2 are rejected
                // only after their span has been consumed.
                if (delivery != 2) throw new InvalidDataException("unknown nested array field retained in raw parent");
                raws.Add(new(delivery - 1, pos, bits, Convert.ToHexStringLower(raw.Span)));
            }
            var element = elements[index];
            // The dense element must have a decoded Reference, and the delivery must carry exactly
            // one field.
            if (element is null || !element.HasDecoded("Reference") || raws.Count != 1) throw new InvalidDataException("array delivery has missing/duplicate reference field");
            using var rb = Reader(raws[0].Hex, raws[0].BitCount);
            uint child = PrimitiveDecoders.ObjectNetGuid.Decode(ref context, rb).ObjectReferenceValue.NetGuid;
            rb.EnsureFullyConsumed("native array delivered reference");
            values.Add(new { inner = index, reference = Ref(child), raws });
        }
        // Both passes must stop at the same bit, otherwise the results are rejected.
        if (f.BitPosition != after) throw new InvalidDataException("array reader disagreement");
        return new { kind = "sparse-reference-array", size, dense = elements.Select(e => e is { } value && value.HasDecoded("Reference") ? Ref(value.Reference!.Value.NetGuid) : null).ToArray(), deliveries = values, distinct = true };
    }
}
