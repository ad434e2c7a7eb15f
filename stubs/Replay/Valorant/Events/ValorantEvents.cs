// Stand-in for the maker's derived Valorant events (Replay.Valorant.Events.*), written from their callers.
using Replay.Models.Descriptors;
using Replay.Models.Events;
using Replay.Models.Net;
using Replay.Models.Unreal;
using Replay.Valorant.GameState;
using Replay.Valorant.Movement;

namespace Replay.Valorant.Events.Movement
{
    /// <summary>One move of a remote character, from a recorded update batch.</summary>
    public sealed record RemoteCharacterMovementReceived(float TimeSeconds, int PacketId, uint ShooterCharacterNetGuidValue, RemoteCharacterMove Move, int MoveIndex, int UpdateIndex)
        : ReplayEvent(TimeSeconds, PacketId);
}

namespace Replay.Valorant.Events.Rounds
{
    public sealed record ValorantRoundPhaseChanged(float TimeSeconds, int PacketId, uint ActorNetGuid, RoundPhase Phase) : ReplayEvent(TimeSeconds, PacketId);
}

namespace Replay.Valorant.Events.Ownership
{
    /// <summary>The owner references of an actor's export group, emitted just before that export group.</summary>
    public sealed record ValorantActorOwnerObserved(float TimeSeconds, int PacketId, uint ActorNetGuid, ActorOwnerReferences References) : ReplayEvent(TimeSeconds, PacketId);
}

namespace Replay.Valorant.Events.Combat
{
    public sealed record ValorantShot(NetObjectReference? FiringPlayerState, NetObjectReference? Equippable);

    public sealed record ValorantShotReceived(float TimeSeconds, int PacketId, ValorantShot Shot) : ReplayEvent(TimeSeconds, PacketId);
}

namespace Replay.Valorant.Events.Flashes
{
    public enum ValorantFlashKind
    {
        Production,
        Heat,
        CurveBoss,
        CurveMinion,
        Rework,
    }

    /// <summary>How a player hit was tied to its flash.</summary>
    public enum ValorantFlashCorrelation
    {
        BlindCausingActor,
    }

    public enum ValorantFlashDurationSource
    {
        BlindManagerInitialDuration,
    }

    public enum ValorantFlashEvidence
    {
        StopProjectileRpc,
        ChannelClosed,
    }

    public sealed record ValorantFlashCast(float TimeSeconds, int PacketId, ValorantFlashKind FlashKind, uint FlashActorNetGuid, FVector? Location, uint? CasterCharacterNetGuid)
        : ReplayEvent(TimeSeconds, PacketId);

    public sealed record ValorantFlashPlayerHit(float TimeSeconds, int PacketId, ValorantFlashKind FlashKind, uint TargetCharacterNetGuid, ValorantFlashCorrelation Correlation,
        uint? FlashActorNetGuid, ulong? EffectId, uint? BlindId, uint? CausingActorNetGuid, float? InitialDurationSeconds, ValorantFlashDurationSource DurationSource)
        : ReplayEvent(TimeSeconds, PacketId);

    public sealed record ValorantFlashExploded(float TimeSeconds, int PacketId, ValorantFlashKind FlashKind, uint FlashActorNetGuid, ValorantFlashEvidence Evidence)
        : ReplayEvent(TimeSeconds, PacketId);
}

namespace Replay.Valorant.Events.Nearsights
{
    public enum ValorantNearsightKind
    {
        SkyeV,
        ReyV,
        Paranoia = SkyeV,
        Remnant = ReyV,
    }

    public enum ValorantNearsightPathSampleSource
    {
        OwnerActor,
    }

    public enum ValorantNearsightEvidence
    {
        FirstPlayerEffect,
    }

    public enum ValorantNearsightCorrelation
    {
        EffectContext,
    }

    public enum ValorantNearsightDurationSource
    {
        ConfiguredDuration,
    }

    public sealed record ValorantNearsightCast(float TimeSeconds, int PacketId, ValorantNearsightKind NearsightKind, uint NearsightActorNetGuid, FVector? Location, uint? CasterCharacterNetGuid)
        : ReplayEvent(TimeSeconds, PacketId);

    public sealed record ValorantNearsightPathUpdated(float TimeSeconds, int PacketId, ValorantNearsightKind NearsightKind, ValorantNearsightPathSampleSource Source, uint NearsightActorNetGuid, FVector? Location)
        : ReplayEvent(TimeSeconds, PacketId);

    public sealed record ValorantNearsightActivated(float TimeSeconds, int PacketId, ValorantNearsightKind NearsightKind, uint NearsightActorNetGuid, FVector? Location,
        ValorantNearsightEvidence Evidence, uint? SourceActorNetGuid) : ReplayEvent(TimeSeconds, PacketId);

    public sealed record ValorantNearsightPlayerHit(float TimeSeconds, int PacketId, ValorantNearsightKind NearsightKind, uint TargetCharacterNetGuid, ValorantNearsightCorrelation Correlation,
        uint? NearsightActorNetGuid, ulong? EffectId, uint? EffectContextNetGuid, ValorantNearsightDurationSource DurationSource, float? ConfiguredDurationSeconds, bool DurationUntilRemoved)
        : ReplayEvent(TimeSeconds, PacketId);

    public sealed record ValorantNearsightPlayerEffectEnded(float TimeSeconds, int PacketId, ValorantNearsightKind NearsightKind, uint TargetCharacterNetGuid, uint? NearsightActorNetGuid,
        ulong? EffectId, float AppliedTimeSeconds) : ReplayEvent(TimeSeconds, PacketId);
}
