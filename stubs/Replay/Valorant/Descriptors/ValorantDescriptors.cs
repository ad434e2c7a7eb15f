// Stand-in for the maker's Valorant descriptor catalog, written from its callers; stubs/README.md lists what it knows.
using Replay.Encoding.Archives;
using Replay.Models.Descriptors;
using Replay.Unreal.Parsing;
using Replay.Valorant.Combat;
using Replay.Valorant.Descriptors.Agents;
using Replay.Valorant.Descriptors.Agents.Cable;
using Replay.Valorant.Descriptors.Agents.Gumshoe;
using Replay.Valorant.Descriptors.Agents.Stealth;
using Replay.Valorant.Descriptors.DynamicVolume;
using Replay.Valorant.Descriptors.Patches;
using Replay.Valorant.Flashes.Descriptors;
using Replay.Valorant.GameState;
using Replay.Valorant.Movement;
using Replay.Valorant.Nearsights.Descriptors;

namespace Replay.Valorant.Descriptors;

/// <summary>Reads an RPC that has no parameters: its checksum bit and the terminator, when they were sent.</summary>
public sealed class NoParameters : IRpcDecoder, IRpcDecoderDescriptor
{
    public static readonly NoParameters Instance = new();

    public DecodedPayloadResult Decode(ref FieldDecodeContext context, FBitArchive archive)
    {
        if (!archive.AtEnd) archive.ReadBit();
        if (!archive.AtEnd && archive.ReadIntPacked() != 0) throw new InvalidDataException("Parameters sent to a function that has none.");
        archive.EnsureFullyConsumed("parameterless function");
        return new(null, 0, []);
    }
}

public static class ValorantDescriptors
{
    private const string EffectManager = "/Script/ShooterGame.EffectManagerComponent";
    private const string GameState = "/Script/ShooterGame.ShooterGameState";
    private const string BombGameState = "/Game/GameModes/Bomb/BombGameState.BombGameState_C";
    private const string Damageable = "/Script/ShooterGame.DamageableComponent";
    private const string BombEvents = "/Game/GameModes/Components/Comp_BombEvents.Comp_BombEvents_C";
    private const string HushQ = "/Game/Characters/Paprika/S0/Ability_Q/Projectile_Paprika_Q_RedirectFlash.Projectile_Paprika_Q_RedirectFlash_C";
    private const string HushE = "/Game/Characters/Paprika/S0/Ability_E/Projectile_Paprika_E_RedirectPull.Projectile_Paprika_E_RedirectPull_C";

    public static DescriptorCatalog CreateCatalog()
    {
        var catalog = new DescriptorCatalog();
        foreach (var descriptor in new ExportGroupDescriptor[]
        {
            new BombGameStateDescriptor(), new BombPlayerStateDescriptor(), new TimedBombDescriptor(), new WingmanDescriptor(),
            new NearsightProjectileDescriptor(NearsightProjectileDescriptor.Paranoia), new NearsightProjectileDescriptor(NearsightProjectileDescriptor.Leer),
            new EffectManagerComponentDescriptor(), new BlindManagerComponentDescriptor(), new GroundVolumeComponentDescriptor(),
            new PossessableActorComponentDescriptor(), new AresInventoryDescriptor(),
        })
        {
            catalog.Add(descriptor);
        }

        catalog.AddSubobjectClassPath("EffectManager", EffectManager);
        catalog.AddSubobjectClassPath("BlindManager", "/Script/ShooterGame.BlindManagerComponent");
        catalog.AddSubobjectClassPath("GroundVolume", "/Script/ShooterGame.GroundVolumeComponent");
        catalog.AddSubobjectClassPath("Inventory", "/Script/ShooterGame.AresInventory");
        catalog.AddSubobjectClassPath("PossessableActorComponent", "/Game/Characters/States/PossessableActorComponent.PossessableActorComponent_C");

        Cache(catalog, EffectManager, ExportCategory.Rpcs | ExportCategory.AbilityLifecycle,
            ("MulticastPlayContinuousEffect", new EffectManagerPlayContinuousParameters()), ("MulticastPlayOneShotEffect", new EffectManagerPlayOneShotParameters()),
            ("MulticastStopContinuousEffect", new EffectManagerStopContinuousParameters()), ("MulticastUpdateContinuousEffect", new EffectManagerUpdateContinuousParameters()));
        Cache(catalog, GameState, ExportCategory.Rpcs, ("ClientResetRound", null), ("MulticastEndRound", null),
            ("MulticastSetPhase", new RoundPhaseParameters(GameState + ":MulticastSetPhase")), ("ClientRoundStart", new RoundPhaseParameters(GameState + ":ClientRoundStart")));
        Cache(catalog, GameState, ExportCategory.PlayerState, ("MulticastReceivePlayerResurrectEvent", new MulticastReceivePlayerResurrectEventParameters()));
        Cache(catalog, BombGameState, ExportCategory.Rpcs, ("ClientBuyPhaseEnd", null));
        Cache(catalog, Damageable, ExportCategory.PlayerState, ("MulticastNotifyHeal", new MulticastNotifyHealParameters()),
            ("MulticastNotifyDamage_Base", new MulticastNotifyDamageParameters(Damageable + ":MulticastNotifyDamage_Base")),
            ("MulticastNotifyDamage_Point", new MulticastNotifyDamageParameters(Damageable + ":MulticastNotifyDamage_Point")),
            ("MulticastSectionLifeChange", new SectionLifeChangeParameters()));
        Cache(catalog, BombEvents, ExportCategory.State, ("BombPlanted", new BombEventParameters(BombEvents + ":BombPlanted")),
            ("BombDefused", new BombEventParameters(BombEvents + ":BombDefused")), ("BombDetonated", new BombEventParameters(BombEvents + ":BombDetonated")));
        Cache(catalog, "/Script/ShooterGame.ShooterPlayerController", ExportCategory.Movement, ("ClientReceiveRemoteCharacterUpdates", new RemoteCharacterUpdateBatch()));
        Cache(catalog, "/Script/ShooterGame.ShooterCharacter", ExportCategory.Trajectory, ("MulticastShotFired", new ShotFiredParameters()));
        Cache(catalog, "/Script/ShooterGame.CellularPatch", ExportCategory.Rpcs | ExportCategory.GameStateTransform, ("NetMulticastUpdateNodeGrid", new CellularPatchNodeGridParameters()));
        Cache(catalog, TripwireEnemyParameters.Tripwire, ExportCategory.Rpcs | ExportCategory.AbilityLifecycle, ("MulticastEnemyTripped", new TripwireEnemyParameters()));
        Cache(catalog, CableSplineParameters.Spline, ExportCategory.Rpcs | ExportCategory.AbilityLifecycle, ("Multicast_InitializeSpline", new CableSplineParameters()));
        Cache(catalog, SkyeSetFlashDurationParameters.FlashSource, ExportCategory.Rpcs | ExportCategory.AbilityLifecycle, ("MulticastSetFlashDuration", new SkyeSetFlashDurationParameters()));
        foreach (var hush in new[] { HushQ, HushE })
        {
            Cache(catalog, hush, ExportCategory.Rpcs, ("MulticastStopProjectile", null), ("DetachProjectileForRedirect", null),
                ("MulticastStartPostRedirectCosmeticTrail", null), ("MulticastUnhideFromHolster", null));
        }

        foreach (var cache in StealthDescriptors.CreateClassNetCacheDescriptors()) catalog.Add(cache);
        return catalog;
    }

    /// <summary>
    /// The descriptor of a class the catalog does not hold: an agent character ("_PC_C" under /Game/Characters/) is a
    /// generic agent, any other class under /Game/Characters/ a generic ability actor decoding all its fields.
    /// </summary>
    public static ExportGroupDescriptor? Fallback(string path) =>
        !path.StartsWith("/Game/Characters/", StringComparison.Ordinal) ? null
        : path.EndsWith("_PC_C", StringComparison.Ordinal) ? new GenericAgentDescriptor(path)
        : new AbilityActorDescriptor(path, new HashSet<string>());

    /// <summary>Adds functions to a class's net cache, keeping the functions it already has under other names.</summary>
    private static void Cache(DescriptorCatalog catalog, string owner, ExportCategory categories, params (string Name, ExportGroupDescriptor? Parameters)[] functions)
    {
        var path = owner + "_ClassNetCache";
        var kept = catalog.FindClassNetCache(path)?.FunctionFields.Where(f => functions.All(added => added.Name != f.Name)) ?? [];
        catalog.Add(new ClassNetCacheDescriptor(path, [.. kept, .. functions.Select(f => new RpcDescriptor
        {
            Name = f.Name,
            FunctionExportPath = owner + ":" + f.Name,
            Categories = categories,
            ParameterDescriptor = f.Parameters,
            Decoder = f.Parameters is null ? NoParameters.Instance : null,
        })]));
    }
}
