/*
 * Records for actor channel opens, channel closes and net GUID exports, each carrying time and
 * packet id through ReplayEvent.
 */
using Replay.Models.Enums;
using Replay.Models.Unreal;

namespace Replay.Models.Events;

/// <summary>
/// Location and Rotation are nullable, so a spawn can be recorded without either.
/// </summary>
public sealed record ActorSpawned(
    float TimeSeconds,
    int PacketId,
    uint ActorNetGuid,
    uint ChannelIndex,
    string? ActorPath,
    string? ArchetypePath,
    string? ReplicationClassPath,
    FVector? Location,
    FRotator? Rotation) : ReplayEvent(TimeSeconds, PacketId);

public sealed record ActorClosed(
    float TimeSeconds,
    int PacketId,
    uint ActorNetGuid,
    uint ChannelIndex,
    ChannelCloseReason Reason) : ReplayEvent(TimeSeconds, PacketId);

public sealed record NetGuidExported(
    float TimeSeconds,
    int PacketId,
    uint NetGuid,
    string Path,
    uint OuterNetGuid) : ReplayEvent(TimeSeconds, PacketId);
