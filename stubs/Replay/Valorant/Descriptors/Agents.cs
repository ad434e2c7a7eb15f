// Stand-in for the maker's agent descriptors (Replay.Valorant.Descriptors.Agents and below), written from their
// callers; stubs/README.md lists their paths, fields and encodings.
using Replay.Models.Descriptors;
using Replay.Models.Net;
using Replay.Models.Unreal;
using Replay.Unreal.Parsing;

namespace Replay.Valorant.Descriptors.Agents
{
    /// <summary>
    /// An ability actor of one class. It decodes the fields named in <paramref name="ignoredNames"/> (all of its fields
    /// when the set is empty); its rotation is quantized as the class replicates it.
    /// </summary>
    public sealed class AbilityActorDescriptor(string path, ISet<string> ignoredNames, ERotatorQuantization quantization = ERotatorQuantization.ShortComponents)
        : ExportGroupDescriptor<AbilityActorDescriptor>
    {
        public override string Path => path;
        public override ExportCategory Categories => ExportCategory.Actors | ExportCategory.Ownership | ExportCategory.Movement | ExportCategory.GameStateTransform | ExportCategory.AbilityLifecycle;
        public override ExportGroupKind Kind => ExportGroupKind.Actor;
        public override object CreatePayloadInstance() => new AbilityActorDescriptor(path, ignoredNames, quantization);

        public NetObjectReference? Owner { get; set; }
        public NetObjectReference? Instigator { get; set; }
        public NetObjectReference? CreatedByCharacter { get; set; }
        public NetObjectReference? Projectile { get; set; }
        public NetObjectReference? AttachParent { get; set; }
        public NetObjectReference? AttachComponent { get; set; }
        public NetObjectReference? PlayerState { get; set; }
        public NetObjectReference? Controller { get; set; }
        public NetObjectReference? Target { get; set; }
        public NetObjectReference? DeployedActor { get; set; }
        public NetObjectReference? FlashTrap { get; set; }
        public NetObjectReference? OwningPrimaryDataAsset { get; set; }
        public NetObjectReference? WarningActor { get; set; }
        public NetObjectReference? AssignedPlayspace { get; set; }
        public NetObjectReference? CurrentUsableTarget { get; set; }
        public NetObjectReference? MotherNode { get; set; }
        public NetObjectReference? ActiveTether { get; set; }
        public NetObjectReference? SeekingMissileActor { get; set; }
        public NetObjectReference? SpawnedBlast { get; set; }
        public NetObjectReference? SpawnedDeployable { get; set; }
        public FRepMovement? ReplicatedMovement { get; set; }
        public FVector? SelectedPoint { get; set; }
        public FVector? Position { get; set; }
        public FVector? RelativeScale3D { get; set; }
        public FVector? CharacterLocation { get; set; }
        public FVector? EndingStrikeLocation { get; set; }
        public FVector? RewindEndPointLocation { get; set; }
        public bool? Hidden { get; set; }
        public bool? InPersistentData { get; set; }
        public bool? Deployed { get; set; }
        public bool? HasSuccessfullyHit { get; set; }
        public bool? IsAlive { get; set; }
        public bool? IsBurrowed { get; set; }
        public bool? IsDeployed { get; set; }
        public bool? IsPlacedInWorld { get; set; }
        public bool? IsRecording { get; set; }
        public bool? IsRewinding { get; set; }
        public bool? Possessed { get; set; }
        public bool? WallActivated { get; set; }
        public int? CosmeticRandomSeed { get; set; }
        public double? CurrentFuelLevel { get; set; }

        protected override void Configure()
        {
            const ExportCategory references = ExportCategory.Ownership | ExportCategory.AbilityLifecycle;
            const ExportCategory geometry = ExportCategory.Movement | ExportCategory.GameStateTransform;
            const ExportCategory state = ExportCategory.Metadata | ExportCategory.AbilityLifecycle;
            bool Decodes(string name) => ignoredNames.Count == 0 || ignoredNames.Contains(name);
            if (Decodes("Owner")) AddProperty(x => x.Owner, references).ObjectNetGuid();
            if (Decodes("Instigator")) AddProperty(x => x.Instigator, references).ObjectNetGuid();
            if (Decodes("CreatedByCharacter")) AddProperty(x => x.CreatedByCharacter, references).ObjectNetGuid();
            if (Decodes("Projectile")) AddProperty(x => x.Projectile, references).ObjectNetGuid();
            if (Decodes("AttachParent")) AddProperty(x => x.AttachParent, references).ObjectNetGuid();
            if (Decodes("AttachComponent")) AddProperty(x => x.AttachComponent, references).ObjectNetGuid();
            if (Decodes("PlayerState")) AddProperty(x => x.PlayerState, references).ObjectNetGuid();
            if (Decodes("Controller")) AddProperty(x => x.Controller, references).ObjectNetGuid();
            if (Decodes("Target")) AddProperty(x => x.Target, references).ObjectNetGuid();
            if (Decodes("DeployedActor")) AddProperty(x => x.DeployedActor, references).ObjectNetGuid();
            if (Decodes("FlashTrap")) AddProperty(x => x.FlashTrap, references).ObjectNetGuid();
            if (Decodes("OwningPrimaryDataAsset")) AddProperty(x => x.OwningPrimaryDataAsset, references).ObjectNetGuid();
            if (Decodes("WarningActor")) AddProperty(x => x.WarningActor, references).ObjectNetGuid();
            if (Decodes("AssignedPlayspace")) AddProperty(x => x.AssignedPlayspace, references).ObjectNetGuid();
            if (Decodes("Current Usable Target")) AddProperty("Current Usable Target", x => x.CurrentUsableTarget, references).ObjectNetGuid();
            if (Decodes("Mother Node")) AddProperty("Mother Node", x => x.MotherNode, references).ObjectNetGuid();
            if (Decodes("Active Tether")) AddProperty("Active Tether", x => x.ActiveTether, references).ObjectNetGuid();
            if (Decodes("Seeking Missile Actor")) AddProperty("Seeking Missile Actor", x => x.SeekingMissileActor, references).ObjectNetGuid();
            if (Decodes("Spawned Blast")) AddProperty("Spawned Blast", x => x.SpawnedBlast, references).ObjectNetGuid();
            if (Decodes("Spawned Deployable")) AddProperty("Spawned Deployable", x => x.SpawnedDeployable, references).ObjectNetGuid();
            if (Decodes("ReplicatedMovement")) AddProperty(x => x.ReplicatedMovement, geometry).Decoder(PrimitiveDecoders.RepMovement(quantization));
            if (Decodes("Selected Point")) AddProperty("Selected Point", x => x.SelectedPoint, geometry).FVector();
            if (Decodes("Position")) AddProperty(x => x.Position, geometry).FVector();
            if (Decodes("RelativeScale3D")) AddProperty(x => x.RelativeScale3D, geometry).FVector();
            if (Decodes("CharacterLocation")) AddProperty(x => x.CharacterLocation, geometry).FVector();
            if (Decodes("EndingStrikeLocation")) AddProperty(x => x.EndingStrikeLocation, geometry).FVector();
            if (Decodes("RewindEndPointLocation")) AddProperty(x => x.RewindEndPointLocation, geometry).FVector();
            if (Decodes("bHidden")) AddProperty("bHidden", x => x.Hidden, state).Bool();
            if (Decodes("bInPersistentData")) AddProperty("bInPersistentData", x => x.InPersistentData, state).Bool();
            if (Decodes("bDeployed")) AddProperty("bDeployed", x => x.Deployed, state).Bool();
            if (Decodes("HasSuccessfullyHit")) AddProperty(x => x.HasSuccessfullyHit, state).Bool();
            if (Decodes("IsAlive")) AddProperty(x => x.IsAlive, state).Bool();
            if (Decodes("IsBurrowed")) AddProperty(x => x.IsBurrowed, state).Bool();
            if (Decodes("IsDeployed")) AddProperty(x => x.IsDeployed, state).Bool();
            if (Decodes("IsPlacedInWorld")) AddProperty(x => x.IsPlacedInWorld, state).Bool();
            if (Decodes("IsRecording")) AddProperty(x => x.IsRecording, state).Bool();
            if (Decodes("IsRewinding")) AddProperty(x => x.IsRewinding, state).Bool();
            if (Decodes("Possessed")) AddProperty(x => x.Possessed, state).Bool();
            if (Decodes("WallActivated")) AddProperty(x => x.WallActivated, state).Bool();
            if (Decodes("CosmeticRandomSeed")) AddProperty(x => x.CosmeticRandomSeed, state).Decoder(PrimitiveDecoders.Int);
            if (Decodes("CurrentFuelLevel")) AddProperty(x => x.CurrentFuelLevel, state).Double();
        }
    }

    /// <summary>The one object parameter of an ability function, under the export name the function gives it.</summary>
    public sealed class AbilityObjectParameters(string functionExportPath, string exportParameterName) : ExportGroupDescriptor<AbilityObjectParameters>
    {
        public override string Path => functionExportPath;
        public override ExportCategory Categories => ExportCategory.Rpcs | ExportCategory.AbilityLifecycle;
        public override ExportGroupKind Kind => ExportGroupKind.FunctionParameters;
        public override object CreatePayloadInstance() => new AbilityObjectParameters(functionExportPath, exportParameterName);

        public NetObjectReference? Actor { get; set; }

        protected override void Configure() => AddProperty(exportParameterName, x => x.Actor).ObjectNetGuid();
    }

    /// <summary>An agent character (a "_PC_C" class).</summary>
    public sealed class GenericAgentDescriptor(string path) : ExportGroupDescriptor<GenericAgentDescriptor>
    {
        public override string Path => path;
        public override ExportCategory Categories => ExportCategory.Behavior;
        public override ExportGroupKind Kind => ExportGroupKind.Actor;
        public override object CreatePayloadInstance() => new GenericAgentDescriptor(path);

        public NetObjectReference? PlayerState { get; set; }
        public NetObjectReference? Owner { get; set; }
        public NetObjectReference? Instigator { get; set; }
        public NetObjectReference? Controller { get; set; }
        public bool? IsPlayerCharacter { get; set; }
        public bool? CrouchHeld { get; set; }

        protected override void Configure()
        {
            AddProperty(x => x.PlayerState).ObjectNetGuid();
            AddProperty(x => x.Owner).ObjectNetGuid();
            AddProperty(x => x.Instigator).ObjectNetGuid();
            AddProperty(x => x.Controller).ObjectNetGuid();
            AddProperty("bIsPlayerCharacter", x => x.IsPlayerCharacter).Bool();
            AddProperty("bCrouchHeld", x => x.CrouchHeld).Bool();
        }
    }

    /// <summary>Gekko's Wingman pawn.</summary>
    public sealed class WingmanDescriptor : ExportGroupDescriptor<WingmanDescriptor>
    {
        public override string Path => "/Game/Characters/AggroBot/S0/Ability_Q/Pawn_Aggrobot_SeekerNade.Pawn_Aggrobot_SeekerNade_C";
        public override ExportCategory Categories => ExportCategory.Actors | ExportCategory.Ownership | ExportCategory.Movement;
        public override ExportGroupKind Kind => ExportGroupKind.Actor;

        public NetObjectReference? Owner { get; set; }
        public NetObjectReference? Instigator { get; set; }
        public FRepMovement? ReplicatedMovement { get; set; }

        protected override void Configure()
        {
            AddProperty(x => x.Owner, ExportCategory.Ownership).ObjectNetGuid();
            AddProperty(x => x.Instigator, ExportCategory.Ownership).ObjectNetGuid();
            AddProperty(x => x.ReplicatedMovement, ExportCategory.Movement).Decoder(PrimitiveDecoders.RepMovement(ERotatorQuantization.ShortComponents));
        }
    }
}

namespace Replay.Valorant.Descriptors.Agents.Stealth
{
    /// <summary>Yoru's projectile functions; MulticastStopProjectile has no parameters.</summary>
    public static class StealthDescriptors
    {
        public const string FlashProjectile = "/Game/Characters/Stealth/S0/Ability_Q/Projectile_Stealth_Q_SplitFlash.Projectile_Stealth_Q_SplitFlash_C";

        public static IEnumerable<ClassNetCacheDescriptor> CreateClassNetCacheDescriptors() =>
        [
            new(FlashProjectile + "_ClassNetCache",
                [new RpcDescriptor { Name = "MulticastStopProjectile", FunctionExportPath = FlashProjectile + ":MulticastStopProjectile", Handle = 3, Categories = ExportCategory.Rpcs | ExportCategory.AbilityLifecycle, Decoder = NoParameters.Instance }]),
        ];
    }
}

namespace Replay.Valorant.Descriptors.Agents.Gumshoe
{
    /// <summary>The wire that an enemy tripped (Cypher's trapwire).</summary>
    public sealed class TripwireEnemyParameters : ExportGroupDescriptor<TripwireEnemyParameters>
    {
        public const string Tripwire = "/Game/Characters/Gumshoe/S0/Ability_4/GameObject_Gumshoe_4_TripWire.GameObject_Gumshoe_4_TripWire_C";
        public override string Path => Tripwire + ":MulticastEnemyTripped";
        public override ExportCategory Categories => ExportCategory.Rpcs | ExportCategory.AbilityLifecycle;
        public override ExportGroupKind Kind => ExportGroupKind.FunctionParameters;

        public NetObjectReference? PairedWire { get; set; }

        protected override void Configure() => AddProperty(x => x.PairedWire).ObjectNetGuid();
    }
}

namespace Replay.Valorant.Descriptors.Agents.Cable
{
    public sealed class CableSplinePoint : ExportGroupDescriptor<CableSplinePoint>
    {
        public FVector? Position { get; set; }

        protected override void Configure() => AddProperty(x => x.Position).FVector();
    }

    /// <summary>Deadlock's ultimate spline: its points.</summary>
    public sealed class CableSplineParameters : ExportGroupDescriptor<CableSplineParameters>
    {
        public const string Spline = "/Game/Characters/Cable/S0/Ability_X/GameObject_Spline.GameObject_Spline_C";
        public override string Path => Spline + ":Multicast_InitializeSpline";
        public override ExportCategory Categories => ExportCategory.Rpcs | ExportCategory.AbilityLifecycle;
        public override ExportGroupKind Kind => ExportGroupKind.FunctionParameters;

        public CableSplinePoint[]? Points { get; set; }

        protected override void Configure() => AddProperty(x => x.Points).RepLayoutDynamicArray<CableSplinePoint>();
    }
}
