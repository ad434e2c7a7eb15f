/*
 * Collects nearsight observations of one nearsight kind while a prefix reader walks chosen windows
 * of a replay. Read creates the sink and passes its row list, plus an enricher wrapping it, to
 * SelectedPrefixReader, and the enricher calls Emit once per event. Emit records casts,
 * owner-sourced path samples, owner exports, activations, hits and effect ends that match the
 * kind. It also pairs continuous-effect start and stop RPCs through a set of open effects, so a
 * stop is written only after its matching start.
 */
using System.Text.Json;
using Replay.Models.Descriptors;
using Replay.Models.Events;
using Replay.Models.Net;
using Replay.Models.Properties;
using Replay.Valorant;
using Replay.Valorant.Events;
using Replay.Valorant.Events.Nearsights;
using Replay.Valorant.Nearsights.Descriptors;

internal sealed class ParanoiaWindow : IReplayEventSink
{
    public ParanoiaWindow(ValorantNearsightKind kind = ValorantNearsightKind.SkyeV) { this.kind = kind; }
    private ValorantNearsightKind kind;
    private readonly List<Observation> rows = [];
    /// <summary>
    /// Open effect starts, keyed by actor, object, effect id and source id, exactly as a later stop
    /// RPC must present them.
    /// </summary>
    private readonly HashSet<(uint Actor, uint Object, ulong Id, string Source)> active = [];
    internal IReadOnlyList<Observation> Observations => rows;
    /// <summary>
    /// Owner exports must carry this exact group path; ReyV selects the first path and every other
    /// kind the second.
    /// </summary>
    private string Path => kind == ValorantNearsightKind.ReyV ? "/Game/Characters/Vampire/S0/Ability_4/Projectile_Vampire_4_NearsightAoE.Projectile_Vampire_4_NearsightAoE_C" : "/Game/Characters/Wraith/S0/Ability_Q/Projectile_Wraith_Q_NearsightMissile.Projectile_Wraith_Q_NearsightMissile_C";
    public static int Read(Stream input, ReadWindow[] windows, string sample, string revision, string branch)
    {
        // Read always uses the default kind, SkyeV.
        var owner = new ParanoiaWindow();
        return SelectedPrefixReader.Read(input, windows, sample, revision, branch, "vector-cn-paranoia-prefix-v1", new ValorantEventEnricher(owner), owner.rows, profile:ParseProfile.Default); }
    /// <summary>
    /// The 4097th row throws, which aborts the read instead of silently dropping observations.
    /// </summary>
    private void Add(Observation row) { if (rows.Count >= 4096) throw new InvalidDataException("Selected nearsight observations exceed budget."); rows.Add(row); }
    /// <summary>
    /// Yields a point only when the vector exists and all three coordinates are finite; a NaN or
    /// infinite X gives null.
    /// </summary>
    private static double[]? Point(Replay.Models.Unreal.FVector? value) => value is { X: var x, Y: var y, Z: var z } && double.IsFinite(x) && double.IsFinite(y) && double.IsFinite(z) ? [x, y, z] : null;
    public void Emit(ReplayEvent ev)
    {
        var t = SelectedPrefixReader.Milliseconds(ev.TimeSeconds);
        switch (ev)
        {
            case ValorantNearsightCast c when c.NearsightKind == kind:
                Add(new Observation("cast", t, ev.PacketId, c.NearsightActorNetGuid, null, Path, Point(c.Location), null, c.CasterCharacterNetGuid));
                break;
            // Path samples from any source other than the owner actor are skipped.
            case ValorantNearsightPathUpdated p when p.NearsightKind == kind && p.Source == ValorantNearsightPathSampleSource.OwnerActor:
                Add(new Observation("movement", t, ev.PacketId, p.NearsightActorNetGuid, null, Path, Point(p.Location)));
                break;
            // An owner row needs a live actor export on this path whose Owner field was actually
            // decoded and has a NetGuid above zero.
            case ExportGroupReceived { IsDeleted: false, IsActor: true, Payload: INearsightProjectilePayload payload } export when export.ExportGroupPath == Path && payload.HasDecoded(nameof(INearsightProjectilePayload.Owner)) && payload.Owner is { NetGuid: > 0 } owner: Add(new Observation("owner", t, ev.PacketId, export.ActorNetGuid, export.ChannelIndex, Path, null, null, owner.NetGuid)); break;
            case ValorantNearsightActivated a when a.NearsightKind == kind: Add(new Observation("activation", t, ev.PacketId, a.NearsightActorNetGuid, null, Path, Point(a.Location), a.Evidence.ToString(), a.SourceActorNetGuid)); break;
            case ValorantNearsightPlayerHit h when h.NearsightKind == kind: Add(new Observation("hit", t, ev.PacketId, h.TargetCharacterNetGuid, null, Path, null, h.Correlation.ToString(), h.NearsightActorNetGuid, EffectId:h.EffectId, CausingActor:h.EffectContextNetGuid, Detail:h.DurationSource.ToString(), ConfiguredSeconds:h.ConfiguredDurationSeconds, UntilRemoved:h.DurationUntilRemoved)); break;
            case ValorantNearsightPlayerEffectEnded e when e.NearsightKind == kind: Add(new Observation("ended", t, ev.PacketId, e.TargetCharacterNetGuid, null, Path, null, null, e.NearsightActorNetGuid, EffectId:e.EffectId, AppliedMs: SelectedPrefixReader.Milliseconds(e.AppliedTimeSeconds))); break;
            // Only SkyeV tracks these starts, and a start also needs a container with a nonzero
            // NetGuid and an effect id.
            case RpcReceived { Payload: Replay.Valorant.Flashes.Descriptors.EffectManagerPlayContinuousParameters {} play } rpc when kind == ValorantNearsightKind.SkyeV && (play.EffectContainerPath?.EndsWith("FXC_Wraith_Q_NearsightMissile_Nearsight_C", StringComparison.Ordinal) ?? false) && play.EffectContainer is { NetGuid:>0 } effect && play.EffectId is { } id:
            {
                // A missing tag leaves the causing actor or configured duration null instead of
                // failing.
                var context = play.ObjectValues.FirstOrDefault(v => v.Name?.TagName == "FXC.EffectContext")?.Value?.NetGuid;
                var duration = play.FloatValues.FirstOrDefault(v => v.Name?.TagName == "FXC.Buff.Duration")?.Value;
                // Adding a key already in the set changes nothing, so a repeated start still
                // writes a row, but one stop closes it.
                active.Add((rpc.ActorNetGuid, rpc.ObjectNetGuid, id, play.SourceId));
                Add(new("targetStart", t, ev.PacketId, rpc.ActorNetGuid, rpc.ChannelIndex, play.EffectContainerPath, null, play.AttachSocket, effect.NetGuid, rpc.PayloadBits, rpc.ParsedBits, rpc.WasDecoded, rpc.ObjectNetGuid, id, CausingActor:context, ConfiguredSeconds:duration, SourceId:play.SourceId));
                break;
            }
            // Takes every other RPC, including play RPCs that failed the guard above.
            case RpcReceived r:
                if (r.Payload is Replay.Valorant.Flashes.Descriptors.EffectManagerStopContinuousParameters stop && stop.EffectId is { } stopId)
                {
                    var key = (r.ActorNetGuid, r.ObjectNetGuid, stopId, stop.SourceId);
                    // A stop with no recorded start returns false and writes no row.
                    if (active.Remove(key))
                        Add(new("targetEnd", t, ev.PacketId, r.ActorNetGuid, r.ChannelIndex, Path, null, null, null, r.PayloadBits, r.ParsedBits, r.WasDecoded, r.ObjectNetGuid, stopId, SourceId:stop.SourceId));
                }
                break;
        }
    }
}
