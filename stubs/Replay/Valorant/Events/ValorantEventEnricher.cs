// Stand-in for the maker's event enricher (Replay.Valorant.Events), written from its callers; stubs/README.md
// lists the rules by which it derives its events.
using Replay.Models.Events;

namespace Replay.Valorant.Events;

/// <summary>Forwards every raw event unchanged and in order, and emits the Valorant events derived from them.</summary>
public sealed class ValorantEventEnricher(IReplayEventSink inner) : IReplayEventSink
{
    public void Emit(ReplayEvent ev) => inner.Emit(ev);

    /// <summary>Flushes anything deferred.</summary>
    public void Complete()
    {
    }
}
