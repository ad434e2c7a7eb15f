// Stand-in for the maker's effect and flash descriptors (Replay.Valorant.Flashes.Descriptors), written from their
// callers; stubs/README.md lists their paths, fields and encodings.
using Replay.Models.Descriptors;
using Replay.Models.Net;
using Replay.Models.Unreal;
using Replay.Unreal.Parsing;

namespace Replay.Valorant.Flashes.Descriptors;

public sealed class EffectManagerObjectValue : ExportGroupDescriptor<EffectManagerObjectValue>
{
    public FGameplayTag? Name { get; set; }
    public NetObjectReference? Value { get; set; }

    protected override void Configure()
    {
        AddProperty(x => x.Name).Decoder(PrimitiveDecoders.GameplayTag);
        AddProperty(x => x.Value).ObjectNetGuid();
    }
}

public sealed class EffectManagerFloatValue : ExportGroupDescriptor<EffectManagerFloatValue>
{
    public FGameplayTag? Name { get; set; }
    public float? Value { get; set; }

    protected override void Configure()
    {
        AddProperty(x => x.Name).Decoder(PrimitiveDecoders.GameplayTag);
        AddProperty(x => x.Value).Decoder(PrimitiveDecoders.Float);
    }
}

public sealed class EffectManagerUpdateVectorValue : ExportGroupDescriptor<EffectManagerUpdateVectorValue>
{
    public FGameplayTag? Name { get; set; }
    public FVector? Value { get; set; }

    protected override void Configure()
    {
        AddProperty(x => x.Name).Decoder(PrimitiveDecoders.GameplayTag);
        AddProperty(x => x.Value).FVector();
    }
}

/// <summary>The parameters that starting an effect (continuous or one-shot) carries.</summary>
public abstract class EffectManagerPlayParameters<T> : ExportGroupDescriptor<T>
    where T : EffectManagerPlayParameters<T>
{
    public const string Component = "/Script/ShooterGame.EffectManagerComponent";
    public override ExportCategory Categories => ExportCategory.Rpcs | ExportCategory.AbilityLifecycle;
    public override ExportGroupKind Kind => ExportGroupKind.FunctionParameters;

    public NetObjectReference? EffectContainer { get; set; }
    public string? EffectContainerPath => EffectContainer?.Path;
    public string? AttachSocket { get; set; }
    public NetObjectReference? WaitOnReplicationActor { get; set; }
    public NetObjectReference? ClientControllerThatTriggered { get; set; }
    public float? StartMovementTime { get; set; }
    public FVector? Translation { get; set; }
    public FVector? Scale3D { get; set; }
    public EffectManagerObjectValue[] ObjectValues { get; set; } = [];
    public EffectManagerFloatValue[] FloatValues { get; set; } = [];
    public EffectManagerUpdateVectorValue[]? FunctionVectorValues { get; set; }

    protected override void Configure()
    {
        AddProperty(x => x.EffectContainer).ObjectNetGuid();
        AddProperty(x => x.AttachSocket).Decoder(PrimitiveDecoders.String);
        AddProperty(x => x.WaitOnReplicationActor).ObjectNetGuid();
        AddProperty(x => x.ClientControllerThatTriggered).ObjectNetGuid();
        AddProperty(x => x.StartMovementTime).Decoder(PrimitiveDecoders.Float);
        AddProperty(x => x.Translation).FVector();
        AddProperty(x => x.Scale3D).FVector();
        AddProperty(x => x.ObjectValues).RepLayoutDynamicArray<EffectManagerObjectValue>();
        AddProperty(x => x.FloatValues).RepLayoutDynamicArray<EffectManagerFloatValue>();
        AddProperty(x => x.FunctionVectorValues).RepLayoutDynamicArray<EffectManagerUpdateVectorValue>();
    }
}

public sealed class EffectManagerPlayContinuousParameters : EffectManagerPlayParameters<EffectManagerPlayContinuousParameters>
{
    public override string Path => Component + ":MulticastPlayContinuousEffect";

    public ulong? EffectId { get; set; }
    public string SourceId { get; set; } = "";

    protected override void Configure()
    {
        base.Configure();
        AddProperty(x => x.EffectId).Decoder(PrimitiveDecoders.Packed);
        AddProperty(x => x.SourceId).Decoder(PrimitiveDecoders.String);
    }
}

public sealed class EffectManagerPlayOneShotParameters : EffectManagerPlayParameters<EffectManagerPlayOneShotParameters>
{
    public override string Path => Component + ":MulticastPlayOneShotEffect";
}

public sealed class EffectManagerStopContinuousParameters : ExportGroupDescriptor<EffectManagerStopContinuousParameters>
{
    public override string Path => "/Script/ShooterGame.EffectManagerComponent:MulticastStopContinuousEffect";
    public override ExportCategory Categories => ExportCategory.Rpcs | ExportCategory.AbilityLifecycle;
    public override ExportGroupKind Kind => ExportGroupKind.FunctionParameters;

    public ulong? EffectId { get; set; }
    public string SourceId { get; set; } = "";
    public byte? StopEffectType { get; set; }
    public float? StopMovementTime { get; set; }
    public bool? Immediate { get; set; }

    protected override void Configure()
    {
        AddProperty(x => x.EffectId).Decoder(PrimitiveDecoders.Packed);
        AddProperty(x => x.SourceId).Decoder(PrimitiveDecoders.String);
        AddProperty(x => x.StopEffectType).Decoder(PrimitiveDecoders.Byte);
        AddProperty(x => x.StopMovementTime).Decoder(PrimitiveDecoders.Float);
        AddProperty("bImmediate", x => x.Immediate).Bool();
    }
}

public sealed class EffectManagerUpdateContinuousParameters : ExportGroupDescriptor<EffectManagerUpdateContinuousParameters>
{
    public override string Path => "/Script/ShooterGame.EffectManagerComponent:MulticastUpdateContinuousEffect";
    public override ExportCategory Categories => ExportCategory.Rpcs | ExportCategory.AbilityLifecycle;
    public override ExportGroupKind Kind => ExportGroupKind.FunctionParameters;

    public ulong? EffectId { get; set; }
    public string SourceId { get; set; } = "";
    public NetObjectReference? WaitOnReplicationActor { get; set; }
    public EffectManagerObjectValue[] ObjectValues { get; set; } = [];
    public EffectManagerFloatValue[] FloatValues { get; set; } = [];
    public EffectManagerUpdateVectorValue[]? UpdateVectorValues { get; set; }

    protected override void Configure()
    {
        AddProperty(x => x.EffectId).Decoder(PrimitiveDecoders.Packed);
        AddProperty(x => x.SourceId).Decoder(PrimitiveDecoders.String);
        AddProperty(x => x.WaitOnReplicationActor).ObjectNetGuid();
        AddProperty(x => x.ObjectValues).RepLayoutDynamicArray<EffectManagerObjectValue>();
        AddProperty(x => x.FloatValues).RepLayoutDynamicArray<EffectManagerFloatValue>();
        AddProperty(x => x.UpdateVectorValues).RepLayoutDynamicArray<EffectManagerUpdateVectorValue>();
    }
}

/// <summary>One entry of the effect manager's active effects.</summary>
public sealed class EffectManagerActiveEffect : ExportGroupDescriptor<EffectManagerActiveEffect>
{
    public ulong? EffectId { get; set; }
    public string? SourceId { get; set; }
    public NetObjectReference? EffectType { get; set; }
    public FVector? Translation { get; set; }
    public FVector? Scale3D { get; set; }
    public float? StartTimeStamp { get; set; }
    public EffectManagerFloatValue[]? ActiveFloatValues { get; set; }
    public EffectManagerObjectValue[]? ActiveObjectValues { get; set; }
    public IEnumerable<EffectManagerFloatValue> FloatValues => ActiveFloatValues?.OfType<EffectManagerFloatValue>() ?? [];
    public IEnumerable<EffectManagerObjectValue> ObjectValues => ActiveObjectValues?.OfType<EffectManagerObjectValue>() ?? [];

    protected override void Configure()
    {
        AddProperty(x => x.EffectId).Decoder(PrimitiveDecoders.Packed);
        AddProperty(x => x.SourceId).Decoder(PrimitiveDecoders.String);
        AddProperty(x => x.EffectType).ObjectNetGuid();
        AddProperty(x => x.Translation).FVector();
        AddProperty(x => x.Scale3D).FVector();
        AddProperty(x => x.StartTimeStamp).Decoder(PrimitiveDecoders.Float);
        AddProperty(x => x.ActiveFloatValues).RepLayoutDynamicArray<EffectManagerFloatValue>();
        AddProperty(x => x.ActiveObjectValues).RepLayoutDynamicArray<EffectManagerObjectValue>();
    }
}

public sealed class EffectManagerComponentDescriptor : ExportGroupDescriptor<EffectManagerComponentDescriptor>
{
    public override string Path => "/Script/ShooterGame.EffectManagerComponent";
    public override ExportCategory Categories => ExportCategory.Metadata | ExportCategory.AbilityLifecycle;
    public override ExportGroupKind Kind => ExportGroupKind.Component;

    public EffectManagerActiveEffect?[]? ServerActiveEffects { get; set; }

    protected override void Configure() => AddProperty(x => x.ServerActiveEffects).RepLayoutDynamicArray<EffectManagerActiveEffect>();
}

/// <summary>One blind on a player: what caused it, its effect and how long it started out.</summary>
public sealed class ActiveBlindDescriptor : ExportGroupDescriptor<ActiveBlindDescriptor>
{
    public uint BlindId { get; set; }
    public NetObjectReference? CausingActor { get; set; }
    public ulong? EffectId { get; set; }
    public float? InitialDuration { get; set; }

    protected override void Configure()
    {
        AddProperty(x => x.BlindId).Decoder(PrimitiveDecoders.Packed);
        AddProperty(x => x.CausingActor).ObjectNetGuid();
        AddProperty(x => x.EffectId).Decoder(PrimitiveDecoders.Packed);
        AddProperty(x => x.InitialDuration).Decoder(PrimitiveDecoders.Float);
    }
}

public sealed class BlindManagerComponentDescriptor : ExportGroupDescriptor<BlindManagerComponentDescriptor>
{
    public override string Path => "/Script/ShooterGame.BlindManagerComponent";
    public override ExportCategory Categories => ExportCategory.Metadata | ExportCategory.PlayerState;
    public override ExportGroupKind Kind => ExportGroupKind.Component;

    public ActiveBlindDescriptor?[]? ActiveBlinds { get; set; }

    protected override void Configure() => AddProperty(x => x.ActiveBlinds).RepLayoutDynamicArray<ActiveBlindDescriptor>();
}

/// <summary>Skye's flash source: how long its flash may last.</summary>
public sealed class SkyeSetFlashDurationParameters : ExportGroupDescriptor<SkyeSetFlashDurationParameters>
{
    public const string FlashSource = "/Game/Characters/Guide/S0/Ability_E/GameObject_Guide_E_HawkFlash_FlashSource.GameObject_Guide_E_HawkFlash_FlashSource_C";
    public override string Path => FlashSource + ":MulticastSetFlashDuration";
    public override ExportCategory Categories => ExportCategory.Rpcs | ExportCategory.AbilityLifecycle;
    public override ExportGroupKind Kind => ExportGroupKind.FunctionParameters;

    public double? MaxFlashDuration { get; set; }

    protected override void Configure() => AddProperty(x => x.MaxFlashDuration).Double();
}
