/*
 * Turns each decoded, live blind-manager bunch into "blind" rows passed to emit. The seen set
 * persists across every call, so a blind already emitted is not emitted again when later bunches
 * repeat the same state.
 */
using Replay.Models.Events;
using Replay.Valorant.Flashes.Descriptors;

/// <summary>Blind rows from the blind manager's active blinds, whatever caused them: each (component, cause, blind, effect) once, keyed as the selected windows key their blind entries.</summary>
internal sealed class BlindStateCapture(Action<object> emit)
{
    private readonly HashSet<(uint Actor, uint Component, uint Cause, uint Blind, ulong Effect)> seen = [];

    public void Emit(ReplayEvent ev)
    {
        // Failed decodes, deletions, other payloads and bunches that did not set ActiveBlinds
        // yield nothing. HasDecoded keeps an unset list from being read as empty.
        if (ev is not ExportGroupReceived { WasDecoded: true, IsDeleted: false, Payload: BlindManagerComponentDescriptor manager } export
            || !manager.HasDecoded("ActiveBlinds") || manager.ActiveBlinds is not { } blinds) return;
        foreach (var blind in blinds)
        {
            // Skips entries with no cause, a cause of NetGUID 0, no effect id, or a NaN, infinite
            // or negative duration. Add comes last, so a rejected entry is never remembered.
            if (blind?.CausingActor is not { NetGuid: > 0 } cause || blind.EffectId is not ulong effectId
                || blind.InitialDuration is not float initial || !float.IsFinite(initial) || initial < 0
                || !seen.Add((export.ActorNetGuid, export.ObjectNetGuid, cause.NetGuid, blind.BlindId, effectId))) continue;
            emit(new
            {
                type = "blind", timeMs = SelectedPrefixReader.Milliseconds(ev.TimeSeconds), packetId = ev.PacketId,
                actorNetGuid = export.ActorNetGuid, channel = export.ChannelIndex, componentNetGuid = export.ObjectNetGuid,
                causingActorNetGuid = cause.NetGuid, causingActorPath = cause.Path, blindId = blind.BlindId, effectId,
                initialDurationSeconds = initial, basis = "BlindManagerInitialDuration",
            });
        }
    }
}
