// Stand-in for the maker's remaining Valorant descriptors (nearsights, patches, volumes, combat, movement,
// components), written from their callers; stubs/README.md lists their paths, fields and encodings.
using Replay.Models.Descriptors;
using Replay.Models.Net;
using Replay.Models.Unreal;
using Replay.Unreal.Parsing;

namespace Replay.Valorant.Nearsights.Descriptors
{
    /// <summary>A nearsight projectile (Omen's Paranoia, Reyna's Leer): who cast it, and where it flies.</summary>
    public interface INearsightProjectilePayload : IDecodedPayload
    {
        NetObjectReference? Owner { get; }
    }

    public sealed class NearsightProjectileDescriptor(string path) : ExportGroupDescriptor<NearsightProjectileDescriptor>, INearsightProjectilePayload
    {
        public const string Paranoia = "/Game/Characters/Wraith/S0/Ability_Q/Projectile_Wraith_Q_NearsightMissile.Projectile_Wraith_Q_NearsightMissile_C";
        public const string Leer = "/Game/Characters/Vampire/S0/Ability_4/Projectile_Vampire_4_NearsightAoE.Projectile_Vampire_4_NearsightAoE_C";
        public override string Path => path;
        public override ExportCategory Categories => ExportCategory.Actors | ExportCategory.Ownership | ExportCategory.Movement;
        public override ExportGroupKind Kind => ExportGroupKind.Actor;
        public override object CreatePayloadInstance() => new NearsightProjectileDescriptor(path);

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

namespace Replay.Valorant.Descriptors.Patches
{
    public sealed class CellularPatchNode : ExportGroupDescriptor<CellularPatchNode>
    {
        public int? NodeIndex { get; set; }
        public float? Height { get; set; }
        public bool? Active { get; set; }

        protected override void Configure()
        {
            AddProperty(x => x.NodeIndex).Decoder(PrimitiveDecoders.Int);
            AddProperty(x => x.Height).Decoder(PrimitiveDecoders.Float);
            AddProperty("bActive", x => x.Active).Bool();
        }
    }

    /// <summary>The node grid that a cellular patch (a ground field made of cells) multicasts.</summary>
    public sealed class CellularPatchNodeGridParameters : ExportGroupDescriptor<CellularPatchNodeGridParameters>
    {
        public override string Path => "/Script/ShooterGame.CellularPatch:NetMulticastUpdateNodeGrid";
        public override ExportCategory Categories => ExportCategory.Rpcs | ExportCategory.GameStateTransform;
        public override ExportGroupKind Kind => ExportGroupKind.FunctionParameters;

        public FVector? GridOrigin { get; set; }
        public CellularPatchNode?[]? Nodes { get; set; }

        protected override void Configure()
        {
            AddProperty(x => x.GridOrigin).FVector();
            AddProperty(x => x.Nodes).RepLayoutDynamicArray<CellularPatchNode>();
        }
    }
}

namespace Replay.Valorant.Descriptors.DynamicVolume
{
    public sealed class GroundVolumeFragment : ExportGroupDescriptor<GroundVolumeFragment>
    {
        public int? ReplicationId { get; set; }
        public FVector? Center { get; set; }
        public float? Radius { get; set; }

        protected override void Configure()
        {
            AddProperty(x => x.ReplicationId).Decoder(PrimitiveDecoders.Int);
            AddProperty(x => x.Center).FVector();
            AddProperty(x => x.Radius).Decoder(PrimitiveDecoders.Float);
        }
    }

    public sealed class GroundVolumeDeletedId : ExportGroupDescriptor<GroundVolumeDeletedId>
    {
        public int? ReplicationId { get; set; }

        protected override void Configure() => AddProperty(x => x.ReplicationId).Decoder(PrimitiveDecoders.Int);
    }

    /// <summary>A fast-array delta of a ground volume's fragments: the keys it moves between, what it removed and what it changed.</summary>
    public sealed class GroundVolumeFragmentDelta : ExportGroupDescriptor<GroundVolumeFragmentDelta>
    {
        public int? ArrayKey { get; set; }
        public int? BaseKey { get; set; }
        public GroundVolumeDeletedId?[]? Deleted { get; set; }
        public GroundVolumeFragment?[]? Changed { get; set; }
        public int[] DeletedIds => Deleted?.Where(d => d?.ReplicationId is not null).Select(d => d!.ReplicationId!.Value).ToArray() ?? [];
        public GroundVolumeFragment[] Updates => Changed?.OfType<GroundVolumeFragment>().ToArray() ?? [];

        protected override void Configure()
        {
            AddProperty(x => x.ArrayKey).Decoder(PrimitiveDecoders.Int);
            AddProperty(x => x.BaseKey).Decoder(PrimitiveDecoders.Int);
            AddProperty(x => x.Deleted).RepLayoutDynamicArray<GroundVolumeDeletedId>();
            AddProperty(x => x.Changed).RepLayoutDynamicArray<GroundVolumeFragment>();
        }
    }

    public sealed class GroundVolumeComponentDescriptor : ExportGroupDescriptor<GroundVolumeComponentDescriptor>
    {
        public override string Path => "/Script/ShooterGame.GroundVolumeComponent";
        public override ExportCategory Categories => ExportCategory.GameStateTransform | ExportCategory.AbilityLifecycle;
        public override ExportGroupKind Kind => ExportGroupKind.Component;

        public float? VolumeRadius { get; set; }
        public bool? Active { get; set; }
        public GroundVolumeFragmentDelta? FragmentDelta { get; set; }

        protected override void Configure()
        {
            AddProperty(x => x.VolumeRadius).Decoder(PrimitiveDecoders.Float);
            AddProperty("bActive", x => x.Active).Bool();
            AddProperty(x => x.FragmentDelta).Decoder(RepLayoutArrayDecoders.Struct<GroundVolumeFragmentDelta>());
        }
    }
}

namespace Replay.Valorant.Combat
{
    public sealed class MulticastNotifyHealParameters : ExportGroupDescriptor<MulticastNotifyHealParameters>
    {
        public override string Path => "/Script/ShooterGame.DamageableComponent:MulticastNotifyHeal";
        public override ExportCategory Categories => ExportCategory.PlayerState;
        public override ExportGroupKind Kind => ExportGroupKind.FunctionParameters;

        public NetObjectReference EventInstigator { get; set; }
        public NetObjectReference EventInstigatorPawn { get; set; }
        public NetObjectReference Causer { get; set; }
        public float Amount { get; set; }

        protected override void Configure()
        {
            AddProperty(x => x.EventInstigator).ObjectNetGuid();
            AddProperty(x => x.EventInstigatorPawn).ObjectNetGuid();
            AddProperty(x => x.Causer).ObjectNetGuid();
            AddProperty(x => x.Amount).Decoder(PrimitiveDecoders.Float);
        }
    }

    /// <summary>The parameters of MulticastNotifyDamage_Base and MulticastNotifyDamage_Point.</summary>
    public sealed class MulticastNotifyDamageParameters(string functionExportPath) : ExportGroupDescriptor<MulticastNotifyDamageParameters>
    {
        public override string Path => functionExportPath;
        public override ExportCategory Categories => ExportCategory.PlayerState;
        public override ExportGroupKind Kind => ExportGroupKind.FunctionParameters;
        public override object CreatePayloadInstance() => new MulticastNotifyDamageParameters(functionExportPath);

        public NetObjectReference? DamageType { get; set; }
        public NetObjectReference? DamageCauser { get; set; }
        public NetObjectReference? EventInstigatorPawn { get; set; }
        public NetObjectReference? DamagerPlayerState { get; set; }
        public NetObjectReference? Character { get; set; }
        public NetObjectReference? EquippableUsed { get; set; }
        public FVector? DamageOrigin { get; set; }
        public FVector? DamageDirection { get; set; }
        public FVector? DamageImpactLocation { get; set; }
        public FVector? DamageImpactNormal { get; set; }
        public bool? AliveAfterDamage { get; set; }
        public float? Damage { get; set; }

        protected override void Configure()
        {
            AddProperty(x => x.DamageType).ObjectNetGuid();
            AddProperty(x => x.DamageCauser).ObjectNetGuid();
            AddProperty(x => x.EventInstigatorPawn).ObjectNetGuid();
            AddProperty(x => x.DamagerPlayerState).ObjectNetGuid();
            AddProperty(x => x.Character).ObjectNetGuid();
            AddProperty(x => x.EquippableUsed).ObjectNetGuid();
            AddProperty(x => x.DamageOrigin).FVector();
            AddProperty(x => x.DamageDirection).FVector();
            AddProperty(x => x.DamageImpactLocation).FVector();
            AddProperty(x => x.DamageImpactNormal).FVector();
            AddProperty("bAliveAfterDamage", x => x.AliveAfterDamage).Bool();
            AddProperty(x => x.Damage).Decoder(PrimitiveDecoders.Float);
        }
    }

    /// <summary>The parameters of MulticastSectionLifeChange: a character's life changed.</summary>
    public sealed class SectionLifeChangeParameters : ExportGroupDescriptor<SectionLifeChangeParameters>
    {
        public override string Path => "/Script/ShooterGame.DamageableComponent:MulticastSectionLifeChange";
        public override ExportCategory Categories => ExportCategory.PlayerState;
        public override ExportGroupKind Kind => ExportGroupKind.FunctionParameters;

        public NetObjectReference? Character { get; set; }
        public bool? AliveOnServer { get; set; }
        public int? RespawnNumber { get; set; }
        public int? LifeChangeEventIndex { get; set; }

        protected override void Configure()
        {
            AddProperty(x => x.Character).ObjectNetGuid();
            AddProperty("bAliveOnServer", x => x.AliveOnServer).Bool();
            AddProperty(x => x.RespawnNumber).Decoder(PrimitiveDecoders.Int);
            AddProperty(x => x.LifeChangeEventIndex).Decoder(PrimitiveDecoders.Int);
        }
    }

    /// <summary>A weapon shot: who fired it and with what.</summary>
    public sealed class ShotFiredParameters : ExportGroupDescriptor<ShotFiredParameters>
    {
        public override string Path => "/Script/ShooterGame.ShooterCharacter:MulticastShotFired";
        public override ExportCategory Categories => ExportCategory.Trajectory;
        public override ExportGroupKind Kind => ExportGroupKind.FunctionParameters;

        public NetObjectReference? FiringPlayerState { get; set; }
        public NetObjectReference? Equippable { get; set; }

        protected override void Configure()
        {
            AddProperty(x => x.FiringPlayerState).ObjectNetGuid();
            AddProperty(x => x.Equippable).ObjectNetGuid();
        }
    }
}

namespace Replay.Valorant.GameState
{
    public sealed class MulticastReceivePlayerResurrectEventParameters : ExportGroupDescriptor<MulticastReceivePlayerResurrectEventParameters>
    {
        public override string Path => "/Script/ShooterGame.ShooterGameState:MulticastReceivePlayerResurrectEvent";
        public override ExportCategory Categories => ExportCategory.PlayerState;
        public override ExportGroupKind Kind => ExportGroupKind.FunctionParameters;

        public NetObjectReference ResurrectorPlayer { get; set; }
        public NetObjectReference ResurrectedPlayer { get; set; }

        protected override void Configure()
        {
            AddProperty(x => x.ResurrectorPlayer).ObjectNetGuid();
            AddProperty(x => x.ResurrectedPlayer).ObjectNetGuid();
        }
    }
}

namespace Replay.Valorant.Movement
{
    public sealed class RemoteCharacterMove : ExportGroupDescriptor<RemoteCharacterMove>
    {
        public FVector Position { get; set; }
        public uint Timestamp { get; set; }
        public ushort RawYaw { get; set; }
        public ushort RawPitch { get; set; }
        public bool ErrorSentinel { get; set; }

        protected override void Configure()
        {
            AddProperty(x => x.Position).FVector();
            AddProperty(x => x.Timestamp).Decoder(PrimitiveDecoders.UInt);
            AddProperty(x => x.RawYaw).Decoder(PrimitiveDecoders.Packed);
            AddProperty(x => x.RawPitch).Decoder(PrimitiveDecoders.Packed);
            AddProperty("bErrorSentinel", x => x.ErrorSentinel).Bool();
        }
    }

    public sealed class RemoteCharacterUpdate : ExportGroupDescriptor<RemoteCharacterUpdate>
    {
        public NetObjectReference? ShooterCharacter { get; set; }
        public RemoteCharacterMove?[]? Moves { get; set; }

        protected override void Configure()
        {
            AddProperty(x => x.ShooterCharacter).ObjectNetGuid();
            AddProperty(x => x.Moves).RepLayoutDynamicArray<RemoteCharacterMove>();
        }
    }

    /// <summary>The recorded moves of remote characters; a move or update that arrived incomplete is a parse error.</summary>
    public sealed class RemoteCharacterUpdateBatch : ExportGroupDescriptor<RemoteCharacterUpdateBatch>
    {
        public override string Path => "/Script/ShooterGame.ShooterPlayerController:ClientReceiveRemoteCharacterUpdates";
        public override ExportCategory Categories => ExportCategory.Movement;
        public override ExportGroupKind Kind => ExportGroupKind.FunctionParameters;

        public RemoteCharacterUpdate?[]? RemoteCharacterUpdatesArray { get; set; }

        public int MovementParseErrorCount => (RemoteCharacterUpdatesArray ?? []).Sum(update =>
            update is null || !update.HasDecoded(nameof(RemoteCharacterUpdate.ShooterCharacter)) ? 1
            : (update.Moves ?? []).Count(move => move is null || !move.HasDecoded(nameof(RemoteCharacterMove.Position))));

        protected override void Configure() => AddProperty(x => x.RemoteCharacterUpdatesArray).RepLayoutDynamicArray<RemoteCharacterUpdate>();
    }
}

namespace Replay.Valorant.Descriptors
{
    /// <summary>An actor's possessable component: whether a player controls the actor.</summary>
    public sealed class PossessableActorComponentDescriptor : ExportGroupDescriptor<PossessableActorComponentDescriptor>
    {
        public override string Path => "/Game/Characters/States/PossessableActorComponent.PossessableActorComponent_C";
        public override ExportCategory Categories => ExportCategory.Metadata | ExportCategory.AbilityLifecycle;
        public override ExportGroupKind Kind => ExportGroupKind.Component;

        public bool? IsPossessed { get; set; }

        protected override void Configure() => AddProperty("bIsPossessed", x => x.IsPossessed).Bool();
    }

    /// <summary>A character's inventory; handle 26 carries its slot modifiers, which the stand-in keeps as raw bits.</summary>
    public sealed class AresInventoryDescriptor : ExportGroupDescriptor<AresInventoryDescriptor>
    {
        public override string Path => "/Script/ShooterGame.AresInventory";
        public override ExportCategory Categories => ExportCategory.Metadata | ExportCategory.WeaponFire;
        public override ExportGroupKind Kind => ExportGroupKind.Component;

        public NetObjectReference? CurrentEquippable { get; set; }
        public string? SlotModifiers { get; set; }

        protected override void Configure()
        {
            AddPropertyHandle(0, x => x.CurrentEquippable).ObjectNetGuid();
            AddPropertyHandle(26, x => x.SlotModifiers).Decoder(PrimitiveDecoders.Raw);
        }
    }
}
