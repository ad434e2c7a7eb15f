/*
 * Collects effect-play RPCs for a fixed set of flash assets, plus their vector parameters, from
 * the parts of a replay that fall inside given time windows. Read creates a sink and passes both
 * it and its row list to SelectedPrefixReader, which feeds events to Emit. Emit filters by window
 * and hands matches to AppendEffect, which can also be called directly with a single-asset filter.
 */
using Replay.Models.Descriptors;
using Replay.Models.Events;
using Replay.Unreal;
using Replay.Valorant.Events;
using Replay.Valorant.Flashes.Descriptors;

/// <summary>Bounded receiver-effect stream for diagnosing captured C# flash geometry; not a timing oracle.</summary>
sealed class FlashEffectWindow(ReadWindow[] windows) : IReplayEventSink
{
    static readonly HashSet<string> Assets = ["FXC_Grenadier_Flash_Blinded_C", "FXC_Stealth_Q_Blinded_C", "FXC_Paprika_Q_Blinded_C", "FXC_Phoenix_E_Blinded_Production_C"];
    readonly List<Observation> rows = [];

    public static int Read(Stream input, ReadWindow[] windows, string sample, string revision, string branch, bool remaining)
    {
        var sink = new FlashEffectWindow(windows);
        return SelectedPrefixReader.Read(input, windows, sample, revision, branch, "vector-cn-flash-effect-vectors-v1", sink, sink.rows, ParseProfile.Default, null, remaining ? 3600000 : 300000, remaining, remaining);
    }

    public void Emit(ReplayEvent ev)
    {
        if (ev is not RpcReceived { Payload: EffectManagerPlayContinuousParameters } ) return;
        var ms = SelectedPrefixReader.Milliseconds(ev.TimeSeconds);
        // Windows are half-open: an event at exactly EndMs is excluded.
        if (windows.Any(w => w.StartMs <= ms && ms < w.EndMs)) AppendEffect(ev, ms, rows);
    }

    internal static void AppendEffect(ReplayEvent ev, int ms, List<Observation> rows, string? onlyAsset = null)
    {
        if (ev is not RpcReceived receipt ||
            receipt.Payload is not EffectManagerPlayContinuousParameters data ||
            data.EffectContainerPath is not { } path ||
            data.EffectContainer is not { NetGuid: > 0 } container ||
            data.EffectId is not { } effectId)
            return;
        // Takes the text after the last '.' or '/', so "/Game/X.FXC_Stealth_Q_Blinded_C" yields
        // "FXC_Stealth_Q_Blinded_C"; a path with neither keeps its whole text.
        var asset = path[(path.LastIndexOfAny(['.', '/']) + 1)..];
        if (!Assets.Contains(asset) || (onlyAsset != null && asset != onlyAsset)) return;
        var vectors = data.FunctionVectorValues ?? [];
        // The budget is checked before anything is added, so an effect lands whole or not at all;
        // with 8180 rows, an effect with 12 vectors (8180+1+12=8193) throws.
        if (vectors.Length > 32 || rows.Count + 1 + vectors.Length > 8192) throw new InvalidDataException("Selected flash vectors exceeded budget.");
        rows.Add(new("receiverEffect", ms, ev.PacketId, receipt.ActorNetGuid, receipt.ChannelIndex, path, AttachComponent: container.NetGuid, ObjectNetGuid: receipt.ObjectNetGuid, EffectId: effectId, Decoded: receipt.WasDecoded));
        // Vectors lacking a name or value, or with a non-finite component, are skipped, but the
        // effect row stays; a tag index beyond int range throws through the checked cast.
        foreach (var value in vectors)
            if (value is { Name: { } tag, Value: { } v } && double.IsFinite(v.X) && double.IsFinite(v.Y) && double.IsFinite(v.Z))
                rows.Add(new("receiverVector", ms, ev.PacketId, receipt.ActorNetGuid, receipt.ChannelIndex, path, [v.X, v.Y, v.Z], AttachComponent: container.NetGuid, ObjectNetGuid: receipt.ObjectNetGuid, EffectId: effectId,
                    PropertyPath: tag.TagName, ArrayIndex: checked((int)tag.TagIndex), Decoded: receipt.WasDecoded));
    }
}
