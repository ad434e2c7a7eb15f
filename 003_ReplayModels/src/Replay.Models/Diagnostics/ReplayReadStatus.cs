/*
 * Final result of a replay read: either fully completed or completed with warnings.
 */
namespace Replay.Models.Diagnostics;

public enum ReplayReadStatus
{
    Completed,
    CompletedWithWarnings,
}
