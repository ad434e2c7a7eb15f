/*
 * Filters a stream of replay events down to those whose timestamps fall inside a set of read
 * windows, and turns each match into an Observation row. The mode string given at construction
 * picks two things: the ParseProfile, which sets the export categories and class paths the parser
 * should produce, and the branch of Emit that handles each event. Emit converts the event time to
 * milliseconds and finds the containing window by binary search. It then hands the event to
 * EmitHush, EmitFlash or EmitRecon, or to the default actor tracking. The default and hush
 * handlers share the _actors map. The recon handler needs each owner event to arrive directly
 * before its matching export group. Every row goes through Add, which enforces a hard limit on the
 * row count.
 */
using Replay.Models.Events;
using Replay.Models.Descriptors;
using Replay.Models.Unreal;
using Replay.Valorant.Descriptors.Agents;
using Replay.Valorant.Events;
using Replay.Valorant.Events.Flashes;
using Replay.Valorant.Events.Ownership;
using Replay.Valorant.Events.Rounds;
using Replay.Valorant.Flashes.Descriptors;

/// <summary>
/// Emit's binary search over window start times assumes the windows are sorted by StartMs. If
/// windows overlap, an event is tested only against the last window that starts at or before it.
/// </summary>
sealed class SelectedRoundWindow(ReadWindow[] windows, string mode) :
    Replay.Models.Events.IReplayEventSink {
    const string ShockProjectile =
        "/Game/Characters/Hunter/S0/Ability_4/Projectile_Hunter_4_ExplosiveBolt.Projectile_Hunter_4_ExplosiveBolt_C";
    const string ShockExplosion =
        "/Game/Characters/Hunter/S0/Ability_4/GameObject_Hunter_4_ExplosiveBolt_Explosion.GameObject_Hunter_4_ExplosiveBolt_Explosion_C";
    const string EffectComponent = "/Script/ShooterGame.EffectManagerComponent";
    /// <summary>
    /// Class paths followed in the default mode. The profile also asks for each path with
    /// "_ClassNetCache" appended, so the RPCs of these classes are exported as well.
    /// </summary>
    static readonly HashSet<string> Paths = new(new[] {
    ShockProjectile,
    ShockExplosion,
    "/Game/Characters/Hunter/S0/Ability_Q/Projectile_Hunter_Q_RevealBolt.Projectile_Hunter_Q_RevealBolt_C",
    "/Game/Characters/Hunter/S0/Ability_Q/GameObject_Hunter_Q_SonarBolt.GameObject_Hunter_Q_SonarBolt_C",
    "/Game/Characters/Hunter/S0/Ability_Q/GameObject_Hunter_Q_SonarPing.GameObject_Hunter_Q_SonarPing_C"
    });
    /// <summary>
    /// Maps a canonical projectile path to the kind label written into rows. EmitHush reads it with
    /// the indexer, which throws KeyNotFoundException for a path that is not a key here.
    /// </summary>
    static readonly Dictionary<string, string> HushKinds = new(StringComparer.Ordinal) {
        ["/Game/Characters/Paprika/S0/Ability_Q/Projectile_Paprika_Q_RedirectFlash.Projectile_Paprika_Q_RedirectFlash_C"] = "HushRedirectFlash",
        ["/Game/Characters/Paprika/S0/Ability_Q/Projectile_Paprika_Q_RedirectFlash_Underhand.Projectile_Paprika_Q_RedirectFlash_Underhand_C"] = "HushRedirectFlashUnderhand"
    };
    /// <summary>
    /// Serves as the recon profile's path filter and as the export-group check in EmitRecon. The
    /// net-cache and function paths let the effect-manager and round RPCs through the parser.
    /// </summary>
    static readonly HashSet<string> ReconPaths = new(new[] {
    "/Game/Characters/Hunter/S0/Ability_Q/GameObject_Hunter_Q_SonarBolt.GameObject_Hunter_Q_SonarBolt_C",
    "/Game/Characters/Hunter/S0/Ability_Q/GameObject_Hunter_Q_SonarPing.GameObject_Hunter_Q_SonarPing_C",
    "/Game/Characters/Hunter/S0/Ability_Q/Projectile_Hunter_Q_RevealBolt.Projectile_Hunter_Q_RevealBolt_C",
    "/Script/ShooterGame.EffectManagerComponent_ClassNetCache",
    "/Script/ShooterGame.EffectManagerComponent:MulticastPlayContinuousEffect",
    "/Script/ShooterGame.EffectManagerComponent:MulticastStopContinuousEffect",
    "/Game/GameModes/Bomb/BombGameState.BombGameState_C_ClassNetCache",
    "/Game/GameModes/Bomb/BombGameState.BombGameState_C:ClientBuyPhaseEnd",
    "/Script/ShooterGame.ShooterGameState:ClientResetRound",
    "/Script/ShooterGame.ShooterGameState:MulticastEndRound"
    });
    ReadWindow[] _windows = windows;
    string _mode = mode;
    /// <summary>
    /// Start times copied once at construction, in the order of the windows, so that
    /// Array.BinarySearch can run on plain ints.
    /// </summary>
    readonly int[] _starts = windows.Select(w => w.StartMs).ToArray();
    /// <summary>
    /// Deduplication key: blind manager actor, its object, causing actor, blind id and effect id. A
    /// blind that is still listed in later replications of ActiveBlinds yields only one row.
    /// </summary>
    readonly HashSet<(uint, uint, uint, uint, ulong)> _nativeBlinds = [];
    /// <summary>
    /// Last owner event seen in recon mode. The next export group consumes it, matching or not.
    /// </summary>
    ValorantActorOwnerObserved? _owner;
    /// <summary>
    /// Continuous target effects that have started and not yet stopped. A stop RPC produces a row
    /// only if it removes one of these keys.
    /// </summary>
    readonly HashSet<(uint, uint, ulong, string)> _targetEffects = new();
    /// <summary>
    /// Actor GUID to the channel and class path it was spawned with. The default and hush handlers
    /// use it to recognise later events for the same projectile.
    /// </summary>
    readonly Dictionary<uint, (uint Channel, string Path)> _actors = [];
    /// <summary>
    /// Built from the primary-constructor mode. "arrows" drops Ownership and Movement and turns on
    /// diagnostic fields. "recon" limits paths to ReconPaths. The flash and hush modes pass null
    /// paths. Every other mode uses Paths plus the net-cache variant of each, which gives ten
    /// paths.
    /// </summary>
    public Replay.Models.Descriptors.ParseProfile Profile { get; } = new() {
        EnabledCategories = Replay.Models.Descriptors.ExportCategory.Actors | Replay.Models.Descriptors.ExportCategory.Metadata |
            Replay.Models.Descriptors.ExportCategory.Rpcs | (mode == "arrows" ? 0 : Replay.Models.Descriptors.ExportCategory.Ownership | Replay.Models.Descriptors.ExportCategory.Movement),
        IncludedPaths = mode switch { "recon" => ReconPaths, "curveball" or "curveball-match" or "flashdrive" or "summit-flashes" or "hush-redirect" => null,
            _ => Paths.Concat(Paths.Select(path => path + "_ClassNetCache")).ToHashSet(StringComparer.Ordinal) },
        CaptureDiagnosticFields = mode == "arrows"
    };
    public List<Observation> Observations { get; } = [];
    void Add(Observation row) {
        // The check runs before adding, so at most 8192 rows are kept. The next row aborts the
        // parse with InvalidDataException instead of being dropped silently.
        if (Observations.Count >= 8192) throw new InvalidDataException(
            "Selected skill window exceeded its event limit.");
        Observations.Add(row);
    }
    /// <summary>
    /// Returns null when the vector is absent or any component is NaN or infinite, so rows never
    /// carry non-finite coordinates. Callers pattern-match `is { }` to skip such fields.
    /// </summary>
    static double[] Point(FVector? point) => point is { X: var x, Y: var y, Z: var z } &&
        double.IsFinite(x) && double.IsFinite(y) && double.IsFinite(z) ? [x, y, z] : null;
    public void Emit(Replay.Models.Events.ReplayEvent ev) {
        // Rounds half away from zero, so 12.3455 s gives 12345.5 and then 12346 ms. The checked
        // cast throws OverflowException for times beyond the int range of milliseconds.
        var ms = checked((int)Math.Round(ev.TimeSeconds * 1000, MidpointRounding.AwayFromZero));
        var index = Array.BinarySearch(_starts, ms);
        // A miss returns the complement of the first larger start, so ~index - 1 is the last
        // window starting before ms. With starts [1000, 5000], ms 3000 gives ~1 and then index 0,
        // while ms 500 gives ~0 and then -1, which is unselected.
        if (index < 0) index = ~index - 1;
        // EndMs is exclusive: an event exactly at EndMs falls outside the window.
        var selected = index >= 0 && ms < _windows[index].EndMs;
        if (_mode == "hush-redirect") {
            if (selected) EmitHush(ev, ms);
            return;
        }
        switch (_mode) {
            // "summit-flashes" runs both EmitHush and EmitFlash on the same event, so one event
            // can add rows from both.
            case "curveball" or "curveball-match" or "flashdrive" or "summit-flashes":
                if (selected) {
                    if (_mode == "summit-flashes") EmitHush(ev, ms);
                    EmitFlash(ev, ms);
                    if (_mode == "curveball-match")
                        FlashEffectWindow.AppendEffect(ev, ms, Observations, "FXC_Phoenix_E_Blinded_Production_C");
                }
                return;
            case "recon":
                if (selected) EmitRecon(ev, ms);
                return;
        }
        // The default mode tracks spawns and closes even outside the windows, so _actors stays
        // accurate. Only the rows themselves require selected.
        switch (ev) {
            case ActorSpawned sp: {
                    var path = sp.ReplicationClassPath;
                    // The replication class path is preferred. The archetype path is tried only
                    // when that path is missing or not in Paths.
                    if (path is null || !Paths.Contains(path)) path = sp.ArchetypePath;
                    if (path is null || !Paths.Contains(path)) break;
                    _actors[sp.ActorNetGuid] = (sp.ChannelIndex, path);
                    if (selected) Add(new(Kind: "spawn", TimeMs: ms, Packet: ev.PacketId,
                        Actor: sp.ActorNetGuid, Channel: sp.ChannelIndex, ClassPath: path,
                        Vector: Point(sp.Location)));
                    break;
                }
            // A close is applied only on the channel recorded at spawn. A close for the same GUID
            // on another channel leaves the entry in place.
            case ActorClosed close when _actors.TryGetValue(close.ActorNetGuid, out var actor) &&
                actor.Channel == close.ChannelIndex: {
                    if (selected) Add(new(Kind: "close", TimeMs: ms, Packet: ev.PacketId,
                        Actor: close.ActorNetGuid, Channel: close.ChannelIndex, ClassPath: actor.Path));
                    _actors.Remove(close.ActorNetGuid);
                    break;
                }
            case RpcReceived rpc when selected && rpc.FunctionName == "MulticastStopProjectile" &&
                rpc.FunctionExportPath == ShockProjectile + ":MulticastStopProjectile":
                Add(new("stopRpc", ms, ev.PacketId, rpc.ActorNetGuid, rpc.ChannelIndex, ShockProjectile,
                    PayloadBits: rpc.PayloadBits, ParsedBits: rpc.ParsedBits, Decoded: rpc.WasDecoded));
                break;
            // Only live actor export groups for tracked paths inside a window are examined, one
            // row per qualifying field.
            case ExportGroupReceived ex when selected && ex.IsActor && !ex.IsDeleted &&
                ex.ExportGroupPath is { } exportPath && Paths.Contains(exportPath):
                foreach (var field in ex.Fields) {
                    // Only these four object-reference fields are reported. The referenced GUID
                    // goes in AttachComponent, and the field name goes in Function.
                    if (field.Value.Kind == DecodedFieldValueKind.ObjectReference &&
                        field.Name is "Owner" or "Instigator" or "CreatedByCharacter" or "Target")
                        Add(new("reference", ms, ev.PacketId, ex.ActorNetGuid, ex.ChannelIndex, exportPath,
                            Function: field.Name, AttachComponent: field.Value.ObjectReferenceValue.NetGuid));
                    else if (field.Value.Kind == DecodedFieldValueKind.RepMovement &&
                        Point(field.Value.RepMovementValue.Location) is { } movement)
                        Add(new("movement", ms, ev.PacketId, ex.ActorNetGuid, ex.ChannelIndex,
                            exportPath, movement, field.Name));
                }
                break;
        }
    }
    /// <summary>
    /// "curveball" and "curveball-match" fall to the default arm. A null kind never matches any
    /// arm.
    /// </summary>
    bool IsSelectedFlash(ValorantFlashKind? kind) => _mode switch {
        "flashdrive" => kind is ValorantFlashKind.CurveBoss or ValorantFlashKind.CurveMinion,
        "summit-flashes" => kind == ValorantFlashKind.Rework,
        _ => kind is ValorantFlashKind.Production or ValorantFlashKind.Heat
    };
    void EmitHush(Replay.Models.Events.ReplayEvent ev, int ms) {
        switch (ev) {
            case ActorSpawned spawned:
                // The entry is removed first, so a GUID reused by a non-hush actor stops matching
                // the later owner, RPC and blind cases.
                _actors.Remove(spawned.ActorNetGuid);
                // Tries the replication class path, then the archetype path, then the actor path.
                // The first one CnHushProjectile.Class recognises is the one recorded.
                var path = CnHushProjectile.Class(spawned.ReplicationClassPath) != null ? spawned.ReplicationClassPath :
                    CnHushProjectile.Class(spawned.ArchetypePath) != null ? spawned.ArchetypePath : spawned.ActorPath;
                var canonical = CnHushProjectile.Class(path);
                if (canonical is null) break;
                var kind = HushKinds[canonical];
                _actors[spawned.ActorNetGuid] = (spawned.ChannelIndex, canonical);
                Add(new("projectile", ms, ev.PacketId, spawned.ActorNetGuid, spawned.ChannelIndex,
                    kind, null, canonical, null, null, null, null, null, null, null, null, null,
                    "NativeActorSpawn", path));
                break;
            // Each of Creator, Instigator and Owner gives a row only when its GUID is present and
            // greater than zero.
            case ValorantActorOwnerObserved owner when _actors.TryGetValue(owner.ActorNetGuid, out var projectile):
                foreach (var item in new (string Name, uint? Guid)[] {
                    ("Creator", owner.References.Creator),
                    ("Instigator", owner.References.Instigator),
                    ("Owner", owner.References.Owner)
                }) if (item.Guid is > 0)
                    Add(new("projectileOwner", ms, ev.PacketId, owner.ActorNetGuid, projectile.Channel,
                        projectile.Path, Function: item.Name, AttachComponent: item.Guid));
                break;
            // The RPC must be on the spawn channel, and its export path must equal the stored path
            // plus ":" plus the function name.
            case RpcReceived call when _actors.TryGetValue(call.ActorNetGuid, out var projectile) &&
                call.ChannelIndex == projectile.Channel &&
                call.FunctionExportPath == projectile.Path + ":" + call.FunctionName:
                if (call.FunctionName == "MulticastStopProjectile") {
                    Add(new("explosionCandidate", ms, ev.PacketId, call.ActorNetGuid, call.ChannelIndex, HushKinds[projectile.Path],
                        null, call.FunctionName, null, call.PayloadBits, call.ParsedBits, call.WasDecoded,
                        null, null, null, null, null, "StopProjectileRpc", Handle: call.FunctionHandle));
                    break;
                }
                // Redirect RPCs are recorded only in "hush-redirect", not when EmitHush runs for
                // "summit-flashes".
                if (_mode == "hush-redirect" &&
                    call.FunctionName is "DetachProjectileForRedirect" or "MulticastStartPostRedirectCosmeticTrail" or "MulticastUnhideFromHolster")
                    Add(new("redirectRpc", ms, ev.PacketId, call.ActorNetGuid, call.ChannelIndex,
                        projectile.Path, Function: call.FunctionName, PayloadBits: call.PayloadBits, ParsedBits: call.ParsedBits,
                        Decoded: call.WasDecoded, Handle: call.FunctionHandle));
                break;
            // This case claims every live actor export with an ability payload, even when it then
            // breaks without adding anything. The blind-manager case below sees only other payload
            // types.
            case ExportGroupReceived export when export.IsActor && !export.IsDeleted &&
                export.Payload is AbilityActorDescriptor ability:
                if (_mode != "hush-redirect" || export.ExportGroupPath is not { } exportPath ||
                    !HushKinds.ContainsKey(exportPath)) break;
                if (ability.HasDecoded("Selected Point") &&
                    Point(ability.SelectedPoint) is { } point)
                    Add(new("selectedPoint", ms, ev.PacketId, export.ActorNetGuid,
                        export.ChannelIndex, exportPath, point, "Selected Point"));
                if (ability.HasDecoded("ReplicatedMovement") &&
                    Point(ability.ReplicatedMovement?.Location) is { } movement)
                    Add(new("movement", ms, ev.PacketId, export.ActorNetGuid, export.ChannelIndex,
                        exportPath, movement, "ReplicatedMovement"));
                break;
            case ExportGroupReceived owner when owner.WasDecoded && !owner.IsDeleted &&
                owner.Payload is BlindManagerComponentDescriptor descriptor &&
                descriptor.HasDecoded("ActiveBlinds") && descriptor.ActiveBlinds is { } blinds:
                foreach (var blind in blinds) {
                    // Skips entries without a positive causing actor, entries whose cause is not a
                    // tracked hush projectile, and entries without an effect id.
                    if (blind?.CausingActor is not { NetGuid: > 0 } cause ||
                        !_actors.TryGetValue(cause.NetGuid, out var actor) || blind.EffectId is not ulong effectId) continue;
                    // Rejects a missing, NaN, infinite or negative initial duration.
                    if (blind.InitialDuration is not float initial || !float.IsFinite(initial) || initial < 0) continue;
                    // HashSet.Add returns false for a key already seen, so repeats are skipped.
                    if (!_nativeBlinds.Add((owner.ActorNetGuid, owner.ObjectNetGuid, cause.NetGuid, blind.BlindId, effectId))) continue;
                    Add(new("blindEntry", ms, ev.PacketId, owner.ActorNetGuid, owner.ChannelIndex,
                        HushKinds[actor.Path], null, "CausingProjectile", cause.NetGuid, null, null, null,
                        owner.ObjectNetGuid, effectId, blind.BlindId, cause.NetGuid, initial,
                        "BlindManagerInitialDuration"));
                }
                break;
        }
    }
    void EmitFlash(Replay.Models.Events.ReplayEvent ev, int ms) {
        switch (ev) {
            // The flash handlers rely on events already classified by flash kind, and each keeps
            // only the kinds IsSelectedFlash accepts for the current mode.
            case ValorantFlashCast cast when IsSelectedFlash(cast.FlashKind):
                Add(new("projectile", ms, ev.PacketId, cast.FlashActorNetGuid, null, cast.FlashKind.ToString(),
                    Vector: Point(cast.Location), AttachComponent: cast.CasterCharacterNetGuid));
                break;
            case ValorantFlashPlayerHit blind when IsSelectedFlash(blind.FlashKind):
                Add(new("blindEntry", ms, ev.PacketId, blind.TargetCharacterNetGuid, null,
                    blind.FlashKind.ToString(), null, blind.Correlation.ToString(), blind.FlashActorNetGuid,
                    null, null, null, null, blind.EffectId, blind.BlindId, blind.CausingActorNetGuid,
                    blind.InitialDurationSeconds, blind.DurationSource.ToString()));
                break;
            case ValorantFlashExploded exploded when IsSelectedFlash(exploded.FlashKind):
                Add(new("explosionCandidate", ms, ev.PacketId, exploded.FlashActorNetGuid, null,
                    exploded.FlashKind.ToString(), null, null, null, null, null, null, null, null, null, null, null,
                    exploded.Evidence.ToString()));
                break;
            // Matches on the ending of the effect container path, so any prefix before the throw
            // effect name is accepted.
            case RpcReceived call when _mode is "curveball" or "curveball-match" &&
                call.Payload is EffectManagerPlayOneShotParameters play &&
                play.EffectContainer is { NetGuid: > 0 } container && play.EffectContainerPath is { } effectPath &&
                (effectPath.EndsWith("FXC_Phoenix_E_ThrowRight_Production_C", StringComparison.Ordinal) ||
                    effectPath.EndsWith("FXC_Phoenix_E_ThrowLeft_Production_C", StringComparison.Ordinal)):
                Add(new("throwEffect", ms, ev.PacketId, call.ActorNetGuid, call.ChannelIndex,
                    effectPath, Function: call.FunctionName, AttachComponent: container.NetGuid,
                    Decoded: call.WasDecoded, ObjectNetGuid: call.ObjectNetGuid));
                break;
        }
    }
    void EmitRecon(Replay.Models.Events.ReplayEvent ev, int ms) {
        switch (ev) {
            // Stored without a row. It only qualifies the export group that comes right after it.
            case ValorantActorOwnerObserved owner: _owner = owner; break;
            case Replay.Models.Events.ExportGroupReceived ex:
                var observed = _owner;
                // Cleared before validation, so an owner event can pair with at most one export
                // group.
                _owner = null;
                // Owner and export must share the packet, the exact time and the actor GUID, and
                // the export must be a live actor on a recon path.
                if (observed == null || observed.PacketId != ev.PacketId || observed.TimeSeconds != ev.TimeSeconds ||
                    observed.ActorNetGuid != ex.ActorNetGuid || !ex.IsActor || ex.IsDeleted || ex.ExportGroupPath == null ||
                    !ReconPaths.Contains(ex.ExportGroupPath)) return;
                // Unlike EmitHush, a present GUID of zero still gives a row here, because only
                // HasValue is tested.
                foreach (var reference in new (string Name, uint? Guid)[] { ("Owner", observed.References.Owner), ("Instigator", observed.References.Instigator), ("CreatedByCharacter", observed.References.Creator) })
                    if (reference.Guid.HasValue) Add(new("ownerObserved", ms, ev.PacketId, observed.ActorNetGuid, ex.ChannelIndex,
                        ex.ExportGroupPath, Function: reference.Name, AttachComponent: reference.Guid));
                break;
            case ValorantRoundPhaseChanged round:
                Add(new("roundPhase", ms, ev.PacketId, round.ActorNetGuid, null, "", Function: round.Phase.ToString()));
                break;
            case RpcReceived call when call.Payload is EffectManagerPlayContinuousParameters play &&
              play.EffectId is { } effectId && play.EffectContainer is { NetGuid: > 0 } container && IsReconTargetName(play.EffectContainerPath!):
                _targetEffects.Add((call.ActorNetGuid, call.ObjectNetGuid, effectId, play.SourceId));
                Add(new("targetEffect", ms, ev.PacketId, call.ActorNetGuid, call.ChannelIndex,
                    play.EffectContainerPath!, Function: call.FunctionName, AttachComponent: container.NetGuid,
                    PayloadBits: call.PayloadBits, ParsedBits: call.ParsedBits, Decoded: call.WasDecoded,
                    ObjectNetGuid: call.ObjectNetGuid, EffectId: effectId));
                break;
            case RpcReceived call when call.Payload is EffectManagerStopContinuousParameters stop &&
              stop.EffectId is { } stoppedId && _targetEffects.Remove((call.ActorNetGuid, call.ObjectNetGuid, stoppedId, stop.SourceId)):
                Add(new("targetEffectEnd", ms, ev.PacketId, call.ActorNetGuid, call.ChannelIndex,
                    EffectComponent, Function: call.FunctionName, ObjectNetGuid: call.ObjectNetGuid, EffectId: stoppedId,
                    Decoded: call.WasDecoded));
                break;
        }
    }
    static bool IsReconTargetName(string path) {
        if (path is null) return false;
        // Keeps the text after the last '/', '.' or ':'. For example,
        // "/Game/X/FXC_Hunter_Q_RevealTarget.FXC_Hunter_Q_RevealTarget_C" yields
        // "FXC_Hunter_Q_RevealTarget_C". With no separator, sep is -1 and the whole string is
        // compared.
        var sep = path.LastIndexOfAny(new[] { '/', '.', ':' });
        var packed = path[(sep + 1)..];
        return packed is "Default__FXC_Hunter_Q_RevealTarget_C" or "FXC_Hunter_Q_RevealTarget_C" or "FXC_Hunter_Q_RevealTarget";
    }
}
