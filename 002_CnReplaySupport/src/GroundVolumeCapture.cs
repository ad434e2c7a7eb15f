/*
 * Collects replay observations for ground-area abilities. A SourceMotionCapture built from both
 * profile lists tracks matching actors and reports motion rows, which are tagged "ground" or
 * "groundMotion". Emit offers each event to that capture first, then to cellular grid RPCs,
 * component payloads and lifecycle RPCs of tracked actors. Decoded descriptor properties become
 * camel-cased dictionaries by reflection, and all rows share one list capped by row and point
 * budgets. The classes at the end declare decoding layouts for two function payloads and the
 * element type of a target array.
 */
using System.Reflection;
using System.Text.Json;
using Replay.Models.Descriptors;
using Replay.Models.Events;
using Replay.Models.Net;
using Replay.Models.Unreal;
using Replay.Valorant;
using Replay.Valorant.Descriptors.DynamicVolume;
using Replay.Valorant.Descriptors.Patches;

internal sealed class GroundVolumeCapture
{
    /// <summary>
    /// Class paths whose motion rows are tagged "ground"; these rows are dropped when the capture
    /// runs in extension-only mode.
    /// </summary>
    internal static readonly SourceMotionBinding[] Profiles =
    [
        new("/Game/Characters/Nox/S0/Ability_4/Patch_Nox_BarbedWire.Patch_Nox_BarbedWire_C", "anchored"),
        new("/Game/Characters/Killjoy/S0/Ability_4/GameObject_Killjoy_4_BeeSwarm_Damage.GameObject_Killjoy_4_BeeSwarm_Damage_C", "anchored"),
        new("/Game/Characters/Deadeye/S0/Ability_4/Patch_Deadeye_E_Slow_Large.Patch_Deadeye_E_Slow_Large_C", "anchored"),
        new("/Game/Characters/Thorne/S0/Ability_4/Patch_Thorne_4_SlowField_Production.Patch_Thorne_4_SlowField_Production_C", "anchored"),
        new("/Game/Characters/Phoenix/S0/Ability_4/Production/NewMolotov/Patch_Phoenix_MolotovFire.Patch_Phoenix_MolotovFire_C", "anchored"),
        new("/Game/Characters/AggroBot/S0/Ability_4/Patch_Aggrobot_C_ExplodeyPatch.Patch_Aggrobot_C_ExplodeyPatch_C", "anchored"),
        new("/Game/Characters/Sprinter/S0/Ability_4/GameObject_Sprinter_4_Tunnel.GameObject_Sprinter_4_Tunnel_C", "anchored"),
        new("/Game/Characters/Pandemic/S0/Ability_Q/Patch_Pandemic_AcidMolotov_NewMolotov.Patch_Pandemic_AcidMolotov_NewMolotov_C", "anchored"),
        new("/Game/Characters/Pandemic/S0/Ability_X/Patch_Pandemic_X_Circular.Patch_Pandemic_X_Circular_C", "anchored"),
        new("/Game/Characters/Sarge/S0/Ability_Molotov/Patch_Sarge_Q_Molotov_Production.Patch_Sarge_Q_Molotov_Production_C", "anchored")
    ];
    /// <summary>
    /// Class paths whose motion rows are tagged "groundMotion" and kept in both modes; the
    /// constructor's callback checks membership here by exact path.
    /// </summary>
    internal static readonly SourceMotionBinding[] ExtendedProfiles =
    [
        new("/Game/Characters/Thorne/S0/Ability_4/Projectile_Thorne_4_SlowFIeld_Production.Projectile_Thorne_4_SlowFIeld_Production_C", "flight", StopHandle: 3),
        new("/Game/Characters/Thorne/S0/Ability_E/GameObject_Thorne_E_Wall_Fortifying.GameObject_Thorne_E_Wall_Fortifying_C", "anchored"),
        new("/Game/Characters/Thorne/S0/Ability_E/GameObject_Thorne_E_Wall_Segment_Fortifying.GameObject_Thorne_E_Wall_Segment_Fortifying_C", "anchored", null, null, null, ["IsAlive"])
    ];
    private readonly SourceMotionCapture motion;
    private readonly bool extensionOnly;
    /// <summary>
    /// Rows are kept in the order they are added, so observation order follows event order.
    /// </summary>
    private readonly List<(string Stream, object Observation)> rows = [];
    /// <summary>
    /// Counts every finite vector converted across the whole capture and is never reset, so the
    /// point budget spans all events, not one row.
    /// </summary>
    private int pointCount;
    internal IReadOnlyList<(string Stream, object Observation)> Observations => rows;
    internal GroundVolumeCapture(bool extensionOnly = false)
    {
        this.extensionOnly = extensionOnly;
        // Both lists feed the motion capture so every listed actor is tracked; extensionOnly
        // filters only which rows are kept, not which actors are known to later lookups.
        SourceMotionBinding[] all = [.. Profiles, .. ExtendedProfiles];
        motion = new SourceMotionCapture(
            all,
            row =>
            {
                bool extended = ExtendedProfiles.Any(p => p.Path == row.ClassPath);
                if (extended || !extensionOnly) Add(row, extended ? "groundMotion" : "ground");
            }, "stop", null, true);
    }
    private void Add(object row, string stream = "ground")
    {
        // The check runs before the append, so the list holds at most 32768 rows and the next Add
        // throws.
        if (rows.Count >= 32768) throw new InvalidDataException("Ground observation budget exceeded.");
        rows.Add((stream, row));
    }
    /// <summary>
    /// References become netGuid/path pairs, finite vectors become three-element arrays, nested
    /// descriptors recurse through Fields, and other values pass through unchanged. For arrays,
    /// only elements that are descriptors with decoded properties are listed, keeping their
    /// original index: a 3-element array where only the last element decoded fields yields count 3
    /// and one item with index 2.
    /// </summary>
    private object Value(object? value) => value switch
    {
        NetObjectReference reference => new { netGuid = reference.NetGuid, path = reference.Path },
        FVector p when double.IsFinite(p.X) && double.IsFinite(p.Y) && double.IsFinite(p.Z) => ++pointCount > 200000 ? throw new InvalidDataException("Ground point budget exceeded.") : new[] { p.X, p.Y, p.Z },
        FVector => throw new InvalidDataException("Ground point is not finite."),
        ExportGroupDescriptor payload => Fields(payload),
        Array a => new { count = a.Length, items = a.Cast<object>().Select((item, index) => (item, index)).Where(entry => entry.item is ExportGroupDescriptor payload && payload.DecodedProperties.Any()).Select(entry => new { index = entry.index, fields = Fields((ExportGroupDescriptor)entry.item) }).ToArray() },
        _ => value
    };
    /// <summary>
    /// Only properties named in DecodedProperties are emitted, looked up by exact name on the
    /// runtime type; a decoded name with no matching property throws. A property "SlowRadius" is
    /// stored under "slowRadius".
    /// </summary>
    private Dictionary<string, object?> Fields(ExportGroupDescriptor payload)
    {
        var fields = new Dictionary<string, object?>();
        foreach (var name in payload.DecodedProperties)
        {
            var property = payload.GetType().GetProperty(name) ?? throw new InvalidDataException("Ground decoded field has no typed value.");
            fields[JsonNamingPolicy.CamelCase.ConvertName(name)] = Value(property.GetValue(payload));
        }
        return fields;
    }
    private void Capture(GroundVolumeComponentDescriptor payload, ReplayEvent ev, int ms, uint actor, uint component, uint channel, bool decoded, int bits, int parsed, bool rpc)
    {
        // Component payloads for actors the motion capture does not track are ignored entirely.
        if (!motion.Actors.TryGetValue(actor, out var owner)) return;
        var fields = Fields(payload);
        // The generic reflected copy of the delta is removed because it is re-emitted below with
        // each updated fragment expanded through Fields.
        fields.Remove("fragmentDelta");
        var delta = payload.FragmentDelta;
        Add(new { type = "component", ms, packet = ev.PacketId, actorNetGuid = actor, componentNetGuid = component, channel, ownerClass = owner.Path, decoded, payloadBits = bits, parsedBits = parsed, rpc, fields, fragmentDelta = delta is null ? null : new { arrayKey = delta.ArrayKey, baseKey = delta.BaseKey, deletedIds = delta.DeletedIds, updates = delta.Updates.Select(fragment => new { replicationId = fragment.ReplicationId, fields = Fields(fragment) }).ToArray() } });
    }
    internal void Emit(ReplayEvent ev)
    {
        // The millisecond time is computed once and shared by the motion capture and every row
        // built below.
        int ms = SelectedPrefixReader.Milliseconds(ev.TimeSeconds);
        // When the motion capture consumes the event, it is not inspected further, so an event
        // never yields both a motion row and one of the rows below.
        if (motion.Handle(ev, ms)) return;
        // Grid updates are recorded in both modes but only for the exact multicast export path and
        // for actors already tracked.
        if (ev is RpcReceived bendRpc
            && bendRpc.Payload is CellularPatchNodeGridParameters grid
            && bendRpc.FunctionExportPath == "/Script/ShooterGame.CellularPatch:NetMulticastUpdateNodeGrid"
            && motion.Actors.TryGetValue(bendRpc.ActorNetGuid, out var cp))
        {
            Add(new { type = "cellularGrid", ms, packet = ev.PacketId, actorNetGuid = bendRpc.ActorNetGuid, channel = bendRpc.ChannelIndex, componentNetGuid = bendRpc.ObjectNetGuid, ownerClass = cp.Path, decoded = bendRpc.WasDecoded, payloadBits = bendRpc.PayloadBits, parsedBits = bendRpc.ParsedBits, functionName = bendRpc.FunctionName, fields = Fields(grid) });
            return;
        }
        // Component payloads are skipped in extension-only mode; export-group payloads are flagged
        // rpc false and RPC payloads true. The else-if chain means an event adds at most one row
        // here.
        if (!extensionOnly && ev is ExportGroupReceived export && export.Payload is GroundVolumeComponentDescriptor payload) Capture(payload, ev, ms, export.ActorNetGuid, export.ObjectNetGuid, export.ChannelIndex, export.WasDecoded, export.PayloadBits, export.ParsedBits, false);
        else if (!extensionOnly && ev is RpcReceived rpc && rpc.Payload is GroundVolumeComponentDescriptor rpcPayload) Capture(rpcPayload, ev, ms, rpc.ActorNetGuid, rpc.ObjectNetGuid, rpc.ChannelIndex, rpc.WasDecoded, rpc.PayloadBits, rpc.ParsedBits, true);
        else if (ev is RpcReceived local && motion.Actors.TryGetValue(local.ActorNetGuid, out var owner)
            && (!extensionOnly || local.FunctionName == "DisableCollision")
            && (local.FunctionName is "BeginFadeOut" or "MulticastBeginDissipate" or "Do Explosion" or "DisableCollision") && local.FunctionExportPath == $"{owner.Path}:{local.FunctionName}")
            Add(new Observation("phase", ms, local.PacketId, local.ActorNetGuid, local.ChannelIndex, owner.Path, null, local.FunctionName, null, local.PayloadBits, local.ParsedBits, local.WasDecoded, local.ObjectNetGuid, null, null, null, null, null, null, local.FunctionHandle), "ground");
    }
}
/// <summary>
/// Element type for the target array; handle 1 reads an object net guid into Character.
/// </summary>
internal sealed class KnifeTarget : ExportGroupDescriptor<KnifeTarget>
{
    public NetObjectReference? Character { get; set; }
    protected override void Configure() => AddPropertyHandle(1, "TrackedShooterCharacters", x => x.Character, ExportCategory.Journal).ObjectNetGuid();
}

internal sealed class KnifeTargetsParameters : ExportGroupDescriptor<KnifeTargetsParameters>
{
    /// <summary>
    /// The path names a function on the class, so this payload is matched to that function rather
    /// than to a replicated object.
    /// </summary>
    public override string Path => "/Game/Characters/Grenadier/S0/Ability_E/Gameobject_Grenadier_E_SuppressionPulse.Gameobject_Grenadier_E_SuppressionPulse_C:Trigger HUD Notification";
    public override ExportCategory Categories => ExportCategory.Journal;
    public override ExportGroupKind Kind => ExportGroupKind.PropertySparseJournalRecord;
    public override FieldStreamGrammar Grammar => FieldStreamGrammar.BunchGuarded;
    public KnifeTarget[]? Targets { get; set; }
    /// <summary>
    /// Handle 0 decodes a dynamic array whose elements are read with the KnifeTarget layout.
    /// </summary>
    protected override void Configure() => AddPropertyHandle(0, "TrackedShooterCharacters", x => x.Targets, ExportCategory.Journal).RepLayoutDynamicArray<KnifeTarget>();
}

internal sealed class KnifeExpandParameters : ExportGroupDescriptor<KnifeExpandParameters>
{
    public override string Path => "/Game/Characters/Grenadier/S0/Ability_E/Gameobject_Grenadier_E_SuppressionPulse.Gameobject_Grenadier_E_SuppressionPulse_C:Expand Sphere";
    public override ExportCategory Categories => ExportCategory.Journal;
    public override ExportGroupKind Kind => ExportGroupKind.PropertySparseJournalRecord;
    public override FieldStreamGrammar Grammar => FieldStreamGrammar.BunchGuarded;
    public double? Seconds { get; set; }
    /// <summary>
    /// Handle 1 decodes one double into Seconds, which stays null when that handle is absent.
    /// </summary>
    protected override void Configure() => AddPropertyHandle(1, "Time to Expand", x => x.Seconds, ExportCategory.Journal).Double();
}
