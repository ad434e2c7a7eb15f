/*
 * Records one issue found while reading a replay: a code and a message, plus optional packet,
 * channel, time, export group and field context.
 */
namespace Replay.Models.Diagnostics;

public sealed record ReplayDiagnostic(
    ReplayDiagnosticCode Code,
    string Message,
    int? PacketId = null,
    uint? ChannelIndex = null,
    float? TimeSeconds = null,
    string? ExportGroupPath = null,
    string? FieldName = null);

public enum ReplayDiagnosticCode
{
    PartialSequenceError,
    IncompletePartialBunch,
    RawPayloadFallback,
}
