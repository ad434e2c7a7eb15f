/*
 * Tests the lower-level rules that the capture jobs rely on, calling them directly instead of
 * through a program run. Bit streams are built with the writer assembly's BitWriter, reached
 * through the extern alias, and are fed to the receiver-array decoders and the native RPC
 * parameter decoder. The Part descriptor feeds the decoded-field readers, and a list sink records
 * what the pawn movement sampler lets through. The native tests share one plan, which is both
 * decoded against and bound to replay schemas.
 */
extern alias writer;
using System.Text.Json;
using Replay.Encoding.Archives;
using Replay.Models.Descriptors;
using Replay.Models.Net;
using Replay.Models.Unreal;
using Replay.Unreal.Parsing;

/// <summary>The rules of the 002 sources that the jobs rest on: movement sampling, decoded-field reading and the bit walkers.</summary>
public class SupportRulesTests
{
    /// <summary>
    /// Descriptor with one field of each kind the readers pick out. Selected Point and bHidden are
    /// registered under export names that differ from their property names; the other fields use
    /// the property name itself.
    /// </summary>
    private sealed class Part : ExportGroupDescriptor<Part>
    {
        public NetObjectReference? Owner { get; set; }
        public NetObjectReference? AttachParent { get; set; }
        public FVector? SelectedPoint { get; set; }
        public FVector? Position { get; set; }
        public bool? Hidden { get; set; }

        protected override void Configure()
        {
            AddProperty(x => x.Owner).ObjectNetGuid();
            AddProperty(x => x.AttachParent).ObjectNetGuid();
            AddProperty("Selected Point", x => x.SelectedPoint).FVector();
            AddProperty(x => x.Position).FVector();
            AddProperty("bHidden", x => x.Hidden).Bool();
        }
    }

    /// <summary>
    /// With a 50 ms period, actor 1's first move at 0 is written, and its moves at 20 and 40 are
    /// held, with 40 replacing 20. The close at 45 first flushes the held move at 40. Actor 2's
    /// move at 10 is written at once, since each actor is sampled on its own. After the close, the
    /// move at 80 replaces the one at 60, and only Complete writes it. A period of 0 writes every
    /// move.
    /// </summary>
    [Fact]
    public void PawnMovementKeepsOneMovePerSamplingPeriodAndTheLastBeforeAnyOtherRow()
    {
        var stored = new List<Observation>();
        var sampling = new RecordedPawnMovement(50, stored.Add);
        Observation Row(string kind, int ms, uint actor = 1) => new(kind, ms, ms, actor, null, "Pawn");
        foreach (var row in new[] { Row("remoteMovement", 0), Row("remoteMovement", 20), Row("remoteMovement", 40), Row("remoteMovement", 10, 2), Row("close", 45), Row("remoteMovement", 60), Row("remoteMovement", 80) })
            sampling.Observe(row);
        sampling.Complete();
        Assert.Equal(["remoteMovement:0:1", "remoteMovement:10:2", "remoteMovement:40:1", "close:45:1", "remoteMovement:80:1"], stored.Select(r => $"{r.Kind}:{r.TimeMs}:{r.Actor}"));

        var all = new List<Observation>();
        var unsampled = new RecordedPawnMovement(0, all.Add);
        unsampled.Observe(Row("remoteMovement", 0));
        unsampled.Observe(Row("remoteMovement", 1));
        Assert.Equal(2, all.Count);
    }

    /// <summary>
    /// Only fields marked decoded count: a Part with Owner set but not marked reads as absent.
    /// TryValue finds a field by its export name. References returns only AttachParent, Flags
    /// returns the named bHidden, and Vectors returns only Selected Point. The third item from
    /// Vectors is true when the name was passed in the list and false when it was not.
    /// </summary>
    [Fact]
    public void DecodedFieldsAreReadByPropertyOrExportNameOnlyWhenDecoded()
    {
        var part = new Part { Owner = new(3), AttachParent = new(4, "/Game/Parent"), SelectedPoint = new(1, 2, 3), Position = new(4, 5, 6), Hidden = true };
        foreach (var name in new[] { "Owner", "AttachParent", "SelectedPoint", "Position", "Hidden" }) part.MarkDecoded(name);
        Assert.True(DecodedSourceFields.TryValue(part, "Selected Point", out var point));
        Assert.Equal(new FVector(1, 2, 3), point);
        Assert.False(DecodedSourceFields.TryValue(new Part { Owner = new(3) }, "Owner", out _));
        Assert.Equal([("AttachParent", new NetObjectReference(4, "/Game/Parent"))], DecodedSourceFields.References(part, []));
        Assert.Equal([("bHidden", true)], DecodedSourceFields.Flags(part, ["bHidden"]));
        Assert.Equal([("Selected Point", new FVector(1, 2, 3), true)], DecodedSourceFields.Vectors(part, ["Selected Point"]));
        Assert.Equal([("Selected Point", new FVector(1, 2, 3), false)], DecodedSourceFields.Vectors(part, []));
    }

    /// <summary>
    /// Builds a catalog holding the inventory descriptor and lets ReceiverFields extend it. It then
    /// finds the export group for the path and the field with the given handle, and runs that
    /// field's decoder over the raw bits.
    /// </summary>
    private static DecodedFieldValue Receiver(string path, uint handle, (byte[] Data, int Bits) bits)
    {
        var source = new DescriptorCatalog();
        source.Add(new Replay.Valorant.Descriptors.AresInventoryDescriptor());
        var field = ReceiverFields.Extend(source).FindExportGroup(path)!.Fields.Single(f => f.Handle == handle);
        var context = new FieldDecodeContext();
        return ((IFieldDecoder)field.Decoder!).Decode(ref context, new BitArchiveReader(bits.Data, bits.Bits));
    }

    /// <summary>
    /// Writes one struct member: handle1, a bit length of 8, then the value either packed or as 8
    /// plain bits.
    /// </summary>
    private static void Member(writer::ReplayWriter.BitWriter w, uint handle1, uint value, bool packed)
    {
        w.WriteIntPacked(handle1);
        w.WriteIntPacked(8);
        if (packed) w.WriteIntPacked(value); else w.WriteBits(value, 8);
    }

    [Fact]
    public void ReceiverArraysAreWalkedIntoSlotsOrKeptAsRawEnvelopes()
    {
        // The stream holds declared length 2, element marker 2, one member, then two zeros closing
        // the element and the array. The result fills only the second slot, giving [null, 5], as a
        // Reference-kind value.
        var jammers = Receiver(ReceiverFields.Jammed, 2, Harness.Bits(w => { w.WriteIntPacked(2); w.WriteIntPacked(2); Member(w, 4, 5, true); w.WriteIntPacked(0); w.WriteIntPacked(0); }));
        var observation = Assert.IsType<ReceiverFields.Observation>(jammers.ObjectValue);
        Assert.Equal(DecodedFieldValueKind.Reference, jammers.Kind);
        Assert.Equal(("jammers", 2, false), (observation.Kind, observation.DeclaredLength, observation.ExplicitClear));
        Assert.Equal([null, 5u], observation.Slots);

        // An inventory element whose members 28 and 29 hold 3 and 1 as plain bytes decodes to one
        // Slot(3, 1).
        var slots = Receiver(ReceiverFields.Inventory, 26, Harness.Bits(w => { w.WriteIntPacked(1); w.WriteIntPacked(1); Member(w, 28, 3, false); Member(w, 29, 1, false); w.WriteIntPacked(0); w.WriteIntPacked(0); }));
        Assert.Equal(new ReceiverFields.Slot(3, 1), Assert.Single(Assert.IsType<ReceiverFields.Observation>(slots.ObjectValue).Slots));

        // A declared length of 0 followed by the terminator is reported as an explicit clear.
        var cleared = Receiver(ReceiverFields.Jammed, 2, Harness.Bits(w => { w.WriteIntPacked(0); w.WriteIntPacked(0); }));
        Assert.True(Assert.IsType<ReceiverFields.Observation>(cleared.ObjectValue).ExplicitClear);

        // Without the final zero the array is unterminated, so the value is kept as a raw envelope
        // instead of slots.
        var unterminated = Receiver(ReceiverFields.Jammed, 2, Harness.Bits(w => { w.WriteIntPacked(1); w.WriteIntPacked(1); Member(w, 4, 5, true); w.WriteIntPacked(0); }));
        Assert.Contains("envelope = True", unterminated.ObjectValue!.ToString());
    }

    /// <summary>
    /// One field per handling case, each given as handle, name, checksum and type. The bind test
    /// shows that the third number is matched against the schema's compatibleChecksum.
    /// </summary>
    private static readonly NativeRpcPlan Plan = new("/Game/Test.Test_C:Aim",
        [new(0, "Enabled", 7, "bool"), new(1, "Targets", 8, "object-array"), new(2, "Inner", 9, "array-inner-object"), new(3, "Facing", 10, "rotator-short")], "test");

    /// <summary>
    /// Writes a set bit first, which the decoder reports as the property checksum bit. It then
    /// passes the bit count and the data as lowercase hex.
    /// </summary>
    private static NativeParameters Native(NativeRpcPlan? plan, Action<writer::ReplayWriter.BitWriter> fields)
    {
        var (data, bits) = Harness.Bits(w => { w.WriteBit(true); fields(w); });
        return NativeRpcParameters.Decode(plan, bits, Convert.ToHexStringLower(data));
    }

    /// <summary>
    /// Writes a field header of handle plus one, so 0 stays free as the terminator the tests write
    /// after the last field, then the value's bit length and its bits.
    /// </summary>
    private static void Field(writer::ReplayWriter.BitWriter w, uint handle, (byte[] Data, int Bits) value)
    {
        w.WriteIntPacked(handle + 1);
        w.WriteIntPacked((uint)value.Bits);
        w.WriteBits(value.Data, value.Bits);
    }

    [Fact]
    public void NativeParametersDecodeTheBoundFieldsOfAPlanAndKeepTheRestRaw()
    {
        var array = Harness.Bits(w => { w.WriteIntPacked(2); w.WriteIntPacked(2); w.WriteIntPacked(2); w.WriteIntPacked(8); w.WriteIntPacked(7); w.WriteIntPacked(0); w.WriteIntPacked(0); w.WriteIntPacked(0); });
        // Handle 5 is outside the plan, so its 3 bits are kept raw as the third parameter with
        // reason unbound-native-field, and AllPresentFieldsDecoded becomes false. Facing is never
        // sent, so it is listed as missing.
        var decoded = Native(Plan, w => { Field(w, 0, Harness.Bits(b => b.WriteBit(true))); Field(w, 1, array); Field(w, 5, Harness.Bits(b => b.WriteBits(6, 3))); w.WriteIntPacked(0); });
        Assert.Null(decoded.Error);
        Assert.Equal((true, false), (decoded.PropertyChecksumBit, decoded.AllPresentFieldsDecoded));
        Assert.Equal(true, decoded.Parameters[0].Value);
        var targets = JsonSerializer.SerializeToElement(decoded.Parameters[1].Value);
        Assert.Equal("[null,{\"kind\":\"reference\",\"netGuid\":7}]", targets.GetProperty("dense").GetRawText());
        Assert.Equal(("unbound-native-field", false), (decoded.Parameters[2].Reason, decoded.Parameters[2].Decoded));
        Assert.Equal(["Facing"], decoded.MissingFields);

        // Nine zero bits after the terminator are left unread and reported as the error for the
        // whole decode.
        var trailing = Native(Plan, w => { Field(w, 0, Harness.Bits(b => b.WriteBit(true))); w.WriteIntPacked(0); w.WriteBits(0, 9); });
        Assert.Equal("unread-trailing-bits", trailing.Error);
        // A single bit is too short for the rotator field, so that parameter fails on its own with
        // an ArchiveReadException reason.
        var overrun = Native(Plan, w => { Field(w, 3, Harness.Bits(b => b.WriteBit(true))); w.WriteIntPacked(0); });
        Assert.False(overrun.Parameters[0].Decoded);
        Assert.StartsWith("ArchiveReadException", overrun.Parameters[0].Reason);
    }

    [Fact]
    public void APlanBindsOnlyTheFieldsTheReplayDeclaresWithTheSameHandleNameAndChecksum()
    {
        JsonElement Schema(params (uint Handle, string Name, uint Checksum)[] fields) =>
            JsonSerializer.SerializeToElement(new { pathName = Plan.Path, fields = fields.Select(f => new { handle = f.Handle, name = f.Name, compatibleChecksum = f.Checksum }) });
        // Facing's checksum 99 differs from the plan's 10, so Facing is left unbound. When the
        // schema declares only Enabled and Targets, Targets is dropped as well, even though its
        // own handle, name and checksum match. A renamed field, or a schema for another path,
        // binds nothing and yields null.
        var bound = NativeRpcParameters.Bind(Schema((0, "Enabled", 7), (1, "Targets", 8), (2, "Inner", 9), (3, "Facing", 99)), Plan)!;
        Assert.Equal(["Enabled", "Targets", "Inner"], bound.Fields.Select(f => f.Name));
        Assert.Equal(["Enabled"], NativeRpcParameters.Bind(Schema((0, "Enabled", 7), (1, "Targets", 8)), Plan)!.Fields.Select(f => f.Name));
        Assert.Null(NativeRpcParameters.Bind(Schema((0, "Renamed", 7)), Plan));
        Assert.Null(NativeRpcParameters.Bind(JsonSerializer.SerializeToElement(new { pathName = "/Game/Other:Aim", fields = Array.Empty<object>() }), Plan));
    }
}
