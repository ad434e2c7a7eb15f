using Replay.Models.Descriptors;

namespace Replay.Models.Events;

/// <summary>One property bunch of an actor or one of its subobjects, with what the descriptor decoded from it.</summary>
public sealed record ExportGroupReceived(
    float TimeSeconds,
    int PacketId,
    uint ActorNetGuid,
    uint ObjectNetGuid,
    uint ChannelIndex,
    bool IsActor,
    bool IsDeleted,
    uint ExportGroupIndex,
    string? ExportGroupPath,
    ExportGroupKind Kind,
    ExportCategory Categories,
    uint ClassNetGuid,
    uint OuterNetGuid,
    string? ObjectPath,
    string? ClassPath,
    string? OuterPath,
    int PayloadBits,
    int ParsedBits,
    bool WasDecoded,
    object? Payload,
    int DecodedFieldCount,
    IReadOnlyList<DecodedReplayField> Fields) : ReplayEvent(TimeSeconds, PacketId);
