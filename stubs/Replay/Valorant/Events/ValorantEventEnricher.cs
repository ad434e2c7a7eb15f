// Stand-in for the maker's event enricher (Replay.Valorant.Events), written from its callers; stubs/README.md
// lists the rules by which it derives its events.
using Replay.Models.Descriptors;
using Replay.Models.Events;
using Replay.Models.Unreal;
using Replay.Valorant.Combat;
using Replay.Valorant.Descriptors.Agents;
using Replay.Valorant.Events.Combat;
using Replay.Valorant.Events.Flashes;
using Replay.Valorant.Events.Movement;
using Replay.Valorant.Events.Nearsights;
using Replay.Valorant.Events.Ownership;
using Replay.Valorant.Events.Rounds;
using Replay.Valorant.Flashes.Descriptors;
using Replay.Valorant.GameState;
using Replay.Valorant.Movement;
using Replay.Valorant.Nearsights.Descriptors;

namespace Replay.Valorant.Events;

/// <summary>
/// Forwards every raw event unchanged and in order, and emits the Valorant events derived from them: an actor's
/// ValorantActorOwnerObserved just before its export group, every other derived event right after the raw event it
/// comes from.
/// </summary>
public sealed class ValorantEventEnricher(IReplayEventSink inner) : IReplayEventSink
{
    private const string Phoenix = "/Game/Characters/Phoenix/S0/Ability_E/";
    private const string Kayo = "/Game/Characters/Grenadier/S0/Ability_4/";

    /// <summary>The flash projectile classes and their kinds.</summary>
    private static readonly Dictionary<string, ValorantFlashKind> FlashClasses = new(StringComparer.Ordinal)
    {
        [Phoenix + "Production/Projectile_Phoenix_E_FlareCurve_Synced_Left.Projectile_Phoenix_E_FlareCurve_Synced_Left_C"] = ValorantFlashKind.Production,
        [Phoenix + "Production/Projectile_Phoenix_E_FlareCurve_Synced_Right.Projectile_Phoenix_E_FlareCurve_Synced_Right_C"] = ValorantFlashKind.Production,
        [Phoenix + "Heat/Projectile_Phoenix_E_FlareCurve_Heat_Left.Projectile_Phoenix_E_FlareCurve_Heat_Left_C"] = ValorantFlashKind.Heat,
        [Phoenix + "Heat/Projectile_Phoenix_E_FlareCurve_Heat_Right.Projectile_Phoenix_E_FlareCurve_Heat_Right_C"] = ValorantFlashKind.Heat,
        [Kayo + "Projectile_C_Grenadier_Flash.Projectile_C_Grenadier_Flash_C"] = ValorantFlashKind.CurveBoss,
        [Kayo + "Projectile_C_Grenadier_Flash_Underhand.Projectile_C_Grenadier_Flash_Underhand_C"] = ValorantFlashKind.CurveMinion,
        ["/Game/Characters/Guide/S0/Ability_E/Projectile_Guide_E_HawkFlash.Projectile_Guide_E_HawkFlash_C"] = ValorantFlashKind.Rework,
        ["/Game/Characters/Breach/S0/Ability_Q/Projectile_Breach_Q_ThroughWalls_Flash.Projectile_Breach_Q_ThroughWalls_Flash_C"] = ValorantFlashKind.Rework,
    };

    /// <summary>The nearsight projectile classes, their kinds and the continuous effect they put on the players they hit.</summary>
    private static readonly Dictionary<string, (ValorantNearsightKind Kind, string Effect)> NearsightClasses = new(StringComparer.Ordinal)
    {
        [NearsightProjectileDescriptor.Paranoia] = (ValorantNearsightKind.Paranoia, "FXC_Wraith_Q_NearsightMissile_Nearsight_C"),
        [NearsightProjectileDescriptor.Leer] = (ValorantNearsightKind.Remnant, "FXC_Vampire_4_NearsightAOE_Nearsight_C"),
    };

    /// <summary>Every spelling of a tracked class that a spawn may carry: the class path, "Default__Name_C" and "Package.Default__Name_C".</summary>
    private static readonly Dictionary<string, string> ClassNames = FlashClasses.Keys.Concat(NearsightClasses.Keys)
        .SelectMany(path => new[] { path, "Default__" + path[(path.LastIndexOf('.') + 1)..], path.Insert(path.LastIndexOf('.') + 1, "Default__") }
            .Select(name => (Name: name, Path: path)))
        .ToDictionary(x => x.Name, x => x.Path, StringComparer.Ordinal);

    private readonly List<Projectile> _projectiles = [];
    private readonly Dictionary<uint, Projectile> _byActor = [];
    private readonly HashSet<(uint Target, uint BlindId, ulong? EffectId)> _blinds = [];
    private readonly Dictionary<(uint Actor, uint Object, ulong Id, string Source), (ValorantNearsightKind Kind, uint? Nearsight, float Start)> _effects = [];
    private readonly Dictionary<uint, RoundPhase> _phases = [];

    public void Emit(ReplayEvent ev)
    {
        switch (ev)
        {
            case ActorSpawned spawned:
                inner.Emit(ev);
                Spawned(spawned);
                break;
            case ExportGroupReceived export:
                var references = export.IsActor ? ActorOwnerReferences.Read(export.Payload) : default;
                if (!references.IsEmpty) inner.Emit(new ValorantActorOwnerObserved(ev.TimeSeconds, ev.PacketId, export.ActorNetGuid, references));
                inner.Emit(ev);
                Exported(export, references);
                break;
            case RpcReceived rpc:
                inner.Emit(ev);
                Called(rpc);
                break;
            case ActorClosed closed:
                inner.Emit(ev);
                if (_byActor.TryGetValue(closed.ActorNetGuid, out var projectile) && projectile.Live && projectile.Spawn.ChannelIndex == closed.ChannelIndex)
                {
                    projectile.Live = false;
                    Cast(projectile, ev, null);
                    Exploded(projectile, ev, ValorantFlashEvidence.ChannelClosed);
                }

                break;
            default:
                inner.Emit(ev);
                break;
        }
    }

    /// <summary>Flushes anything deferred: the cast, with no caster, of a projectile whose owner never came (at its spawn's time).</summary>
    public void Complete()
    {
        foreach (var projectile in _projectiles) Cast(projectile, projectile.Spawn, null);
    }

    private void Spawned(ActorSpawned spawned)
    {
        var path = new[] { spawned.ReplicationClassPath, spawned.ArchetypePath, spawned.ActorPath }.Select(name => ClassNames.GetValueOrDefault(name ?? "")).FirstOrDefault(p => p is not null);
        if (path is null) return;
        var projectile = new Projectile(spawned, FlashClasses.TryGetValue(path, out var flash) ? flash : null, NearsightClasses.TryGetValue(path, out var nearsight) ? nearsight.Kind : null);
        _projectiles.Add(projectile);
        _byActor[spawned.ActorNetGuid] = projectile;
    }

    private void Exported(ExportGroupReceived export, ActorOwnerReferences references)
    {
        if (export.IsActor && _byActor.TryGetValue(export.ActorNetGuid, out var projectile))
        {
            projectile.Owner = references.Owner ?? projectile.Owner;
            projectile.Instigator = references.Instigator ?? projectile.Instigator;
            if ((references.Owner ?? references.Instigator) is { } caster) Cast(projectile, export, caster);
            if (projectile.Nearsight is { } kind && Movement(export.Payload) is { } location)
            {
                projectile.Location = location;
                inner.Emit(new ValorantNearsightPathUpdated(export.TimeSeconds, export.PacketId, kind, ValorantNearsightPathSampleSource.OwnerActor, export.ActorNetGuid, location));
            }
        }

        switch (export.Payload)
        {
            case BlindManagerComponentDescriptor manager when manager.HasDecoded(nameof(manager.ActiveBlinds)):
                foreach (var blind in manager.ActiveBlinds ?? [])
                {
                    if (blind?.CausingActor is not { NetGuid: > 0 } cause || !_byActor.TryGetValue(cause.NetGuid, out var flash) || flash.Flash is not { } flashKind
                        || !_blinds.Add((export.ActorNetGuid, blind.BlindId, blind.EffectId))) continue;
                    Cast(flash, export, null);
                    inner.Emit(new ValorantFlashPlayerHit(export.TimeSeconds, export.PacketId, flashKind, export.ActorNetGuid, ValorantFlashCorrelation.BlindCausingActor,
                        cause.NetGuid, blind.EffectId, blind.BlindId, cause.NetGuid, blind.InitialDuration, ValorantFlashDurationSource.BlindManagerInitialDuration));
                }

                break;
            case BombGameStateDescriptor { Phase: { } phase } state when state.HasDecoded(nameof(state.Phase))
                && !(_phases.TryGetValue(export.ActorNetGuid, out var last) && last == phase):
                Phase(export, export.ActorNetGuid, phase);
                break;
        }
    }

    private void Called(RpcReceived rpc)
    {
        switch (rpc.Payload)
        {
            case RemoteCharacterUpdateBatch batch:
                var updates = batch.RemoteCharacterUpdatesArray ?? [];
                for (var u = 0; u < updates.Length; u++)
                {
                    if (updates[u] is not { } update || !update.HasDecoded(nameof(update.ShooterCharacter)) || update.ShooterCharacter is not { } character) continue;
                    var moves = update.Moves ?? [];
                    for (var m = 0; m < moves.Length; m++)
                    {
                        if (moves[m] is { } move && move.HasDecoded(nameof(move.Position)))
                            inner.Emit(new RemoteCharacterMovementReceived(rpc.TimeSeconds, rpc.PacketId, character.NetGuid, move, m, u));
                    }
                }

                return;
            case ShotFiredParameters shot:
                inner.Emit(new ValorantShotReceived(rpc.TimeSeconds, rpc.PacketId, new ValorantShot(shot.FiringPlayerState, shot.Equippable)));
                return;
            case EffectManagerPlayContinuousParameters play:
                Hit(rpc, play);
                return;
            case EffectManagerStopContinuousParameters stop when stop.EffectId is { } id && _effects.Remove((rpc.ActorNetGuid, rpc.ObjectNetGuid, id, stop.SourceId), out var effect):
                inner.Emit(new ValorantNearsightPlayerEffectEnded(rpc.TimeSeconds, rpc.PacketId, effect.Kind, rpc.ActorNetGuid, effect.Nearsight, id, rpc.TimeSeconds - effect.Start));
                return;
        }

        RoundPhase? decoded = rpc.Payload is RoundPhaseParameters { NewPhase: { } newPhase } parameters && parameters.HasDecoded(nameof(parameters.NewPhase)) ? newPhase : null;
        RoundPhase? phase = rpc.FunctionName switch
        {
            "ClientResetRound" => RoundPhase.NotStarted,
            "ClientRoundStart" => decoded ?? RoundPhase.BuyPhase,
            "ClientBuyPhaseEnd" => RoundPhase.Combat,
            "MulticastEndRound" => RoundPhase.RoundEnding,
            "MulticastSetPhase" => decoded,
            _ => null,
        };
        if (phase is not null) Phase(rpc, rpc.ActorNetGuid, phase.Value);
        if (rpc.FunctionName == "MulticastStopProjectile" && _byActor.TryGetValue(rpc.ActorNetGuid, out var projectile) && projectile.Flash is not null)
        {
            Cast(projectile, rpc, null);
            Exploded(projectile, rpc, ValorantFlashEvidence.StopProjectileRpc);
        }
    }

    /// <summary>A nearsight effect started on a player: the projectile's activation (at its first hit) and the hit.</summary>
    private void Hit(RpcReceived rpc, EffectManagerPlayContinuousParameters play)
    {
        var kind = NearsightClasses.Values.FirstOrDefault(c => play.EffectContainerPath?.EndsWith(c.Effect, StringComparison.Ordinal) == true);
        if (kind.Effect is null || play.EffectId is not { } id) return;
        var key = (rpc.ActorNetGuid, rpc.ObjectNetGuid, id, play.SourceId);
        if (_effects.ContainsKey(key)) return;
        var context = play.ObjectValues.FirstOrDefault(v => v.Name?.TagName == "FXC.EffectContext")?.Value?.NetGuid is { } guid and > 0 ? guid : (uint?)null;
        var duration = play.FloatValues.FirstOrDefault(v => v.Name?.TagName == "FXC.Buff.Duration")?.Value;
        var candidates = _projectiles.Where(p => p.Nearsight == kind.Kind).Reverse().OrderByDescending(p => p.Live).ToList();
        var projectile = candidates.FirstOrDefault(p => context is not null && (context == p.Spawn.ActorNetGuid || context == p.Owner || context == p.Instigator))
            ?? candidates.FirstOrDefault(p => p.Live);
        if (projectile is not null)
        {
            Cast(projectile, rpc, null);
            if (!projectile.Activated)
            {
                projectile.Activated = true;
                inner.Emit(new ValorantNearsightActivated(rpc.TimeSeconds, rpc.PacketId, kind.Kind, projectile.Spawn.ActorNetGuid, projectile.Location,
                    ValorantNearsightEvidence.FirstPlayerEffect, context));
            }
        }

        _effects[key] = (kind.Kind, projectile?.Spawn.ActorNetGuid, rpc.TimeSeconds);
        inner.Emit(new ValorantNearsightPlayerHit(rpc.TimeSeconds, rpc.PacketId, kind.Kind, rpc.ActorNetGuid, ValorantNearsightCorrelation.EffectContext,
            projectile?.Spawn.ActorNetGuid, id, context, ValorantNearsightDurationSource.ConfiguredDuration, duration, duration is null));
    }

    private void Phase(ReplayEvent ev, uint actor, RoundPhase phase)
    {
        _phases[actor] = phase;
        inner.Emit(new ValorantRoundPhaseChanged(ev.TimeSeconds, ev.PacketId, actor, phase));
    }

    /// <summary>Emits a projectile's cast once, at <paramref name="ev"/>'s time.</summary>
    private void Cast(Projectile projectile, ReplayEvent ev, uint? caster)
    {
        if (projectile.Cast) return;
        projectile.Cast = true;
        var actor = projectile.Spawn.ActorNetGuid;
        if (projectile.Flash is { } flash) inner.Emit(new ValorantFlashCast(ev.TimeSeconds, ev.PacketId, flash, actor, projectile.Spawn.Location, caster));
        if (projectile.Nearsight is { } nearsight) inner.Emit(new ValorantNearsightCast(ev.TimeSeconds, ev.PacketId, nearsight, actor, projectile.Spawn.Location, caster));
    }

    private void Exploded(Projectile projectile, ReplayEvent ev, ValorantFlashEvidence evidence)
    {
        if (projectile.Flash is not { } flash || projectile.Exploded) return;
        projectile.Exploded = true;
        inner.Emit(new ValorantFlashExploded(ev.TimeSeconds, ev.PacketId, flash, projectile.Spawn.ActorNetGuid, evidence));
    }

    private static FVector? Movement(object? payload) => payload switch
    {
        NearsightProjectileDescriptor p when p.HasDecoded(nameof(p.ReplicatedMovement)) => p.ReplicatedMovement?.Location,
        AbilityActorDescriptor p when p.HasDecoded(nameof(p.ReplicatedMovement)) => p.ReplicatedMovement?.Location,
        _ => null,
    };

    private sealed class Projectile(ActorSpawned spawn, ValorantFlashKind? flash, ValorantNearsightKind? nearsight)
    {
        public ActorSpawned Spawn { get; } = spawn;
        public ValorantFlashKind? Flash { get; } = flash;
        public ValorantNearsightKind? Nearsight { get; } = nearsight;
        public uint? Owner { get; set; }
        public uint? Instigator { get; set; }
        public FVector? Location { get; set; } = spawn.Location;
        public bool Live { get; set; } = true;
        public bool Cast { get; set; }
        public bool Activated { get; set; }
        public bool Exploded { get; set; }
    }
}
