/*
 * The base event record and the sink interface that receives events.
 */
namespace Replay.Models.Events;

public abstract record ReplayEvent(float TimeSeconds, int PacketId);

public interface IReplayEventSink
{
    void Emit(ReplayEvent ev);
}
