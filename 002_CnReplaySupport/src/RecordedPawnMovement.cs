/*
 * Thins remote movement rows per actor to one per sampling interval. The newest skipped row is
 * held and written before that actor's next non-movement row or on Complete, and all other rows
 * pass straight through.
 */
using Replay.Models.Enums;
using Replay.Models.Telemetry;
using Replay.Unreal.Parsing;
using Replay.Valorant.Events;
using Replay.Valorant.Schema;

internal sealed class RecordedPawnMovement(int samplingMs, Action<Observation> store)
{
    private readonly Dictionary<uint, int> last = [];
    private readonly Dictionary<uint, Observation> pending = [];
    internal void Observe(Observation row)
    {
        if (samplingMs > 0 && row.Kind == "remoteMovement")
        {
            // With 100 ms sampling and rows at 0, 40, 90 and 130, rows 0 and 130 are stored, and
            // 90 is dropped when 130 arrives.
            if (last.TryGetValue(row.Actor, out int previous) && row.TimeMs - previous < samplingMs)
            { pending[row.Actor] = row; return; }
            pending.Remove(row.Actor);
            last[row.Actor] = row.TimeMs;
            store(row);
            return;
        }
        Flush(row.Actor);
        store(row);
    }
    private void Flush(uint actor)
    {
        // A pending row is written only if it is newer than the last stored time.
        if (pending.Remove(actor, out Observation? row) &&
            (!last.TryGetValue(actor, out int previous) || row.TimeMs > previous))
        {
            store(row);
            last[actor] = row.TimeMs;
        }
    }
    internal void Complete()
    {
        foreach (uint actor in pending.Keys.ToArray()) Flush(actor);
    }
}
