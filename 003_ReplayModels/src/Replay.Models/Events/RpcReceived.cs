using Replay.Models.Descriptors;

namespace Replay.Models.Events;

/// <summary>One remote function call, named through its class-net-cache, with its decoded parameters.</summary>
public sealed record RpcReceived(
    float TimeSeconds,
    int PacketId,
    uint ActorNetGuid,
    uint ObjectNetGuid,
    uint ChannelIndex,
    string ClassPath,
    string FunctionName,
    string FunctionExportPath,
    int FunctionHandle,
    ExportCategory Categories,
    int PayloadBits,
    int ParsedBits,
    bool WasDecoded,
    object? Payload,
    int DecodedFieldCount,
    IReadOnlyList<DecodedReplayField> Fields) : ReplayEvent(TimeSeconds, PacketId);
