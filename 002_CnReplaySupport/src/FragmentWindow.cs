/*
 * Collects observations from replay events that fall inside the selected time windows, for actors
 * of one projectile class. Each event first goes to a motion capture that is built on first use
 * and tracks the matching actors. Events the capture does not consume are checked for
 * effect-manager exports and RPCs on those tracked actors. All rows go through Add into one list
 * capped at 8192 rows, and identity-only mode keeps only effectEnd rows. The static Read sets up
 * descriptor stops for the projectile and passes the sink and its row list to the prefix reader.
 */
using Replay.Models.Descriptors;
using Replay.Models.Events;
using Replay.Valorant;
using Replay.Valorant.Descriptors;
using Replay.Valorant.Events;
using Replay.Valorant.Flashes.Descriptors;
using Replay.Valorant.Projectiles.Descriptors;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

/// <summary>Durable semantic observations from one decoded replay window, tracking the projectile's motion, active effects and effect-end calls under an 8192-row budget.</summary>
internal sealed class FragmentWindow : IReplayEventSink
{
    public const string Projectile = "/Game/Characters/Grenadier/S0/Ability_Q/Projectile_Grenadier_Q_SemtexBasic.Projectile_Grenadier_Q_SemtexBasic_C";
    private ReadWindow[] windows;
    private bool identityOnly;
    private SourceMotionCapture? capture;
    private readonly List<Observation> rows = new();
    public FragmentWindow(ReadWindow[] windows, bool identityOnly = false) { this.windows = windows; this.identityOnly = identityOnly; }
    /// <summary>
    /// The capture receives Add as its row callback, so its rows obey the same budget and
    /// identity-only filter. Its actor map is the membership test used by Emit.
    /// </summary>
    SourceMotionCapture Motion => capture ??= new([new(Projectile, "flight", 3)], Add, "stop");
    IReadOnlyDictionary<uint, (uint Channel, string Path)> actors => Motion.Actors;
    /// <summary>Evidence rows in event order (after the successful parse).</summary>
    internal IReadOnlyList<Observation> Observations => rows;

    /// <summary>Full windows parse that keeps every observation kind.</summary>
    public static int Read(Stream input, ReadWindow[] windows, string sample, string revision, string branch, bool remaining = false)
    { var sink = new FragmentWindow(windows); var catalog = ValorantDescriptors.CreateCatalog(); SourceMotionCapture.ConfigureStops(catalog, [new(Projectile, "flight", 3)]); return SelectedPrefixReader.Read(input, windows, sample, revision, branch, remaining ? "vector-cn-fragment-match-v1" : "vector-cn-fragment-v1", sink, sink.rows, ParseProfile.Default, catalog, remaining ? 3600000 : 240000, true, remaining); }
    private void Add(Observation row)
    {
        if (identityOnly && row.Kind != "effectEnd") return;
        // Going over 8192 rows throws rather than quietly dropping rows.
        if (rows.Count >= 8192) throw new InvalidDataException("Selected fragment observations exceed budget.");
        rows.Add(row);
    }
    public void Emit(ReplayEvent ev)
    {
        var ms = SelectedPrefixReader.Milliseconds(ev.TimeSeconds);
        // Windows are half-open. For a 1000–2000 window, an event at 1999 ms is kept and one at
        // 2000 ms is skipped.
        if (!windows.Any(w => w.StartMs <= ms && ms < w.EndMs)) return;
        // Events the motion capture handles return here, so they never also produce effect rows.
        if (Motion.Handle(ev, ms)) return;
        // In identity-only mode only RPCs can lead to a kept effectEnd row, so everything else
        // stops here.
        if (identityOnly && ev is not RpcReceived) return;
        // Only non-deleted exports on tracked actors count, and only when this update actually
        // decoded the active-effect array.
        if (ev is ExportGroupReceived e && !e.IsDeleted && e.Payload is EffectManagerComponentDescriptor c && actors.ContainsKey(e.ActorNetGuid) && c.HasDecoded(nameof(c.ServerActiveEffects)) && c.ServerActiveEffects is { } effects)
        {
            // An array of more than 64 entries fails the parse instead of being partly recorded.
            if (effects.Length > 64) throw new InvalidDataException("Fragment active-effect array exceeds budget.");
            Add(new("effectArray", ms, ev.PacketId, e.ActorNetGuid, e.ChannelIndex, Projectile, ObjectNetGuid: e.ObjectNetGuid, ElementCount: effects.Length, Decoded: e.WasDecoded, PayloadBits: e.PayloadBits, ParsedBits: e.ParsedBits));
            for (var i = 0; i < effects.Length; i++)
            {
                // Null entries are skipped, but i still counts positions in the array, so
                // ArrayIndex matches the original slot.
                var info = effects[i]; if (info is null) continue;
                // Records which fields this update decoded, so consumers can tell an absent value
                // from a default one.
                var decoded = new[] { nameof(info.EffectId), nameof(info.SourceId), nameof(info.EffectType), nameof(info.Translation), nameof(info.Scale3D), nameof(info.StartTimeStamp), nameof(info.ActiveFloatValues), nameof(info.ActiveObjectValues) }.Where(info.HasDecoded).ToArray();
                Add(new("effectState", ms, ev.PacketId, e.ActorNetGuid, e.ChannelIndex, Projectile, ObjectNetGuid: e.ObjectNetGuid, EffectId: info.EffectId, SourceId: info.SourceId, AttachComponent: info.EffectType?.NetGuid, PropertyPath: info.EffectType?.Path, ArrayIndex: i, DecodedFields: decoded, EffectStartTimestamp: info.StartTimeStamp));
                foreach (var v in info.FloatValues) if (v.Name?.TagName is { } n && v.Value is { } f) Add(new("effectFloat", ms, ev.PacketId, e.ActorNetGuid, e.ChannelIndex, Projectile, ObjectNetGuid: e.ObjectNetGuid, EffectId: info.EffectId, SourceId: info.SourceId, ArrayIndex: i, PropertyPath: n, FloatValue: f));
                foreach (var v in info.ObjectValues) if (v.Name?.TagName is { } n && v.Value is { } o) Add(new("effectObject", ms, ev.PacketId, e.ActorNetGuid, e.ChannelIndex, Projectile, ObjectNetGuid: e.ObjectNetGuid, EffectId: info.EffectId, SourceId: info.SourceId, ArrayIndex: i, PropertyPath: n, AttachComponent: o.NetGuid));
            }
        }
        if (ev is RpcReceived r && actors.ContainsKey(r.ActorNetGuid))
        {
            // A stop RPC adds an effectEnd row before the general effectRpc row. Ids that were not
            // decoded are stored as null rather than as defaults.
            if (r.Payload is EffectManagerStopContinuousParameters stop)
                Add(new("effectEnd", ms, ev.PacketId, r.ActorNetGuid, r.ChannelIndex, Projectile, Function: r.FunctionName, ObjectNetGuid: r.ObjectNetGuid, Handle: r.FunctionHandle, Decoded: r.WasDecoded, PayloadBits: r.PayloadBits, ParsedBits: r.ParsedBits, EffectId: stop.HasDecoded(nameof(stop.EffectId)) ? stop.EffectId : null, SourceId: stop.HasDecoded(nameof(stop.SourceId)) ? stop.SourceId : null));
            Add(new("effectRpc", ms, ev.PacketId, r.ActorNetGuid, r.ChannelIndex, Projectile, Function: r.FunctionName, ObjectNetGuid: r.ObjectNetGuid, Handle: r.FunctionHandle, Decoded: r.WasDecoded, PayloadBits: r.PayloadBits, ParsedBits: r.ParsedBits));
        }
    }
}
