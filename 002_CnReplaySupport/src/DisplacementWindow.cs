/*
 * Records a bounded list of evidence rows about one ability's projectile, area and ability actors
 * in a replay stream. Read creates a sink and hands it to SelectedPrefixReader, which passes
 * events to Emit. Emit tracks matching actors by net GUID and channel, so a spawn must come before
 * that actor's close and RPC rows are accepted. Export groups add owner references, movement and
 * selected points, and effect RPCs are filtered by container path. Every row goes through Add,
 * which caps the count.
 */
using System.Collections.Generic;
using System.IO;
using Replay.Models.Descriptors;
using Replay.Models.Events;
using Replay.Models.Unreal;
using Replay.Valorant.Descriptors.Agents;
using Replay.Valorant.Events;
using Replay.Valorant.Flashes.Descriptors;


// Bounded CN-only Pull/Displacement evidence rows.
internal sealed class DisplacementWindow : IReplayEventSink
{
    private const string Dir = "/Game/Characters/Paprika/S0/Ability_E/";
    private static readonly string Ordinary = PathOf("Projectile_Paprika_E_RedirectPull");
    private static readonly string Prepared = PathOf("Projectile_Paprika_E_RedirectPull_Underhand");
    private static readonly string Area = PathOf("GameObject_Paprika_E_RedirectPullArea");
    private static readonly string Ability = PathOf("Ability_Paprika_E_RedirectPull");
    private static readonly Dictionary<string, string> Classes = new(System.StringComparer.Ordinal);
    private readonly Dictionary<uint, (uint Channel, string Class)> actors = [];
    private readonly List<Observation> rows = [];

    /// <summary>
    /// For a name N this yields Dir + "N.N_C", the class path form matched against spawn and export
    /// paths.
    /// </summary>
    private static string PathOf(string name) => Dir + name + "." + name + "_C";
    static DisplacementWindow()
    {
        // Each path is registered under itself and under "Default__" plus the text after its first
        // '.', e.g. "Default__Projectile_Paprika_E_RedirectPull_C". Both keys map to the full
        // path, so Class normalises either form to one name.
        foreach (var c in new[] { Ordinary, Prepared, Area, Ability })
        { Classes.Add(c, c); Classes.Add("Default__" + c[(c.IndexOf('.') + 1)..], c); }
    }
    public static int Read(Stream input, ReadWindow[] windows, string sample, string revision, string branch)
    {
        var sink = new DisplacementWindow();
        // Only the ordinary and prepared projectile paths go into the catalog; the area and
        // ability classes are matched solely through Classes in Emit.
        return SelectedPrefixReader.Read(input, windows, sample, revision, branch, "vector-cn-displacement-prefix-v1", sink, sink.rows,
            new() { EnabledCategories = CnHushProjectile.DependencyCategories }, CnHushProjectile.Catalog(Ordinary, Prepared), 240000);
    }
    /// <summary>
    /// Throws once 8192 rows are stored, aborting the read instead of letting the list grow without
    /// bound.
    /// </summary>
    private void Add(in Observation row)
    { if (rows.Count >= 8192) throw new InvalidDataException("Displacement event budget exceeded."); rows.Add(row); }
    /// <summary>
    /// Returns null for a missing vector or any NaN or infinite component, so rows never carry such
    /// coordinates.
    /// </summary>
    private static double[]? Point(FVector? value) => value is { X: var x, Y: var y, Z: var z }
        && double.IsFinite(x) && double.IsFinite(y) && double.IsFinite(z) ? [x, y, z] : null;
    private static string? Class(string? s) => s is null ? null : Classes.GetValueOrDefault(s);
    public void Emit(ReplayEvent ev)
    {
        var ms = SelectedPrefixReader.Milliseconds(ev.TimeSeconds);
        switch (ev)
        {
            case ActorSpawned spawn:
            {
                // Removing first means a reused GUID whose new spawn matches no class is no longer
                // tracked.
                actors.Remove(spawn.ActorNetGuid);
                // Replication class path is tried first, then archetype, then actor path; the
                // first known class wins.
                var match = Class(spawn.ReplicationClassPath) ?? Class(spawn.ArchetypePath) ?? Class(spawn.ActorPath);
                if (match is null) return;
                actors[spawn.ActorNetGuid] = (spawn.ChannelIndex, match);
                Add(new("spawn", ms, ev.PacketId, spawn.ActorNetGuid, spawn.ChannelIndex, match, Point(spawn.Location)));
                return;
            }
            // A close counts only on the channel recorded at spawn; removing the entry afterwards
            // makes later RPCs on that GUID unmatched.
            case ActorClosed close when actors.TryGetValue(close.ActorNetGuid, out var existing)
                && close.ChannelIndex == existing.Channel:
                Add(new("close", ms, ev.PacketId, close.ActorNetGuid, close.ChannelIndex, existing.Class, null, close.Reason.ToString()));
                actors.Remove(close.ActorNetGuid);
                return;
            case ExportGroupReceived { IsActor: true, IsDeleted: false } group when group.Payload is AbilityActorDescriptor owner:
            {
                // Export groups are filtered by their own path, not by whether the actor was
                // tracked from a spawn.
                if (Class(group.ExportGroupPath) is not string groupClass) return;
                var refs = ActorOwnerReferences.Read(owner);
                // Null and zero references are skipped; each nonzero one adds a separate
                // "reference" row tagged with its role.
                foreach (var (role, reference) in new (string, uint?)[] { ("Owner", refs.Owner), ("Instigator", refs.Instigator),
                    ("CreatedByCharacter", refs.Creator), ("Projectile", owner.Projectile?.NetGuid) })
                    if (reference is > 0) Add(new("reference", ms, ev.PacketId, group.ActorNetGuid, group.ChannelIndex, groupClass, null, role, reference));
                // Movement and selected point are recorded only when the descriptor reports the
                // field as decoded and the point is finite.
                if (owner.HasDecoded("ReplicatedMovement") && Point(owner.ReplicatedMovement?.Location) is { } movement)
                    Add(new("movement", ms, ev.PacketId, group.ActorNetGuid, group.ChannelIndex, groupClass, movement));
                if (owner.HasDecoded("Selected Point") && Point(owner.SelectedPoint) is { } selected)
                    Add(new("selectedPoint", ms, ev.PacketId, group.ActorNetGuid, group.ChannelIndex, groupClass, selected));
                return;
            }
            // Requires a tracked actor on the same channel, an export path equal to the class plus
            // ":" plus the function name, and one of three function names.
            case RpcReceived rpc when actors.TryGetValue(rpc.ActorNetGuid, out var tracked) && rpc.ChannelIndex == tracked.Channel
                && rpc.FunctionExportPath == tracked.Class + ":" + rpc.FunctionName && rpc.FunctionName is
                    "MulticastStopProjectile" or "DetachProjectileForRedirect" or "MulticastStartPostRedirectCosmeticTrail": Add(new("rpc",
                        ms, ev.PacketId, rpc.ActorNetGuid, rpc.ChannelIndex, tracked.Class, null, rpc.FunctionName,
                        Handle: rpc.FunctionHandle, Decoded: rpc.WasDecoded, PayloadBits: rpc.PayloadBits,
                        ParsedBits: rpc.ParsedBits)); return;
            // Effect RPCs need no tracked actor; a call that already matched the tracked-actor
            // case above never reaches here.
            case RpcReceived rpc when rpc.Payload is EffectManagerPlayOneShotParameters one:
                Effect(rpc, ms, one.EffectContainerPath, one.EffectContainer?.NetGuid, one.WaitOnReplicationActor?.NetGuid);
                return;
            case RpcReceived rpc when rpc.Payload is EffectManagerPlayContinuousParameters continuous:
                Effect(rpc, ms, continuous.EffectContainerPath, continuous.EffectContainer?.NetGuid, continuous.WaitOnReplicationActor?.NetGuid); return;
        }
    }
    private void Effect(RpcReceived rpc, int ms, string? path, uint? asset, uint? waitActor)
    {
        // Keeps only container paths containing the ability's effect prefix with a nonzero
        // container GUID; the path is stored where other rows store the class.
        if (path is null || !path.Contains("FXC_Paprika_E_", System.StringComparison.Ordinal) || asset is not > 0) return;
        Add(new("effect", ms, rpc.PacketId, rpc.ActorNetGuid, rpc.ChannelIndex, path, null, rpc.FunctionName,
            ObjectNetGuid: rpc.ObjectNetGuid, AttachComponent: asset, CausingActor: waitActor, Decoded: rpc.WasDecoded));
    }
}
