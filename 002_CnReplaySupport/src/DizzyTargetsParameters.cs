/*
 * Holds two descriptors that work as a pair. DizzyTargetsParameters reads handle 0 of the group at
 * its Path as a RepLayout dynamic array. Each element of that array is described by DizzyTarget,
 * which maps its own handle 1 to a net object reference.
 */
using global::System.Linq.Expressions;

using global::Replay.Models.Descriptors;
using global::Replay.Models.Net;

using global::Replay.Unreal.Parsing;


/// <summary>
/// Target
/// </summary>
internal sealed class DizzyTarget : ExportGroupDescriptor<DizzyTarget>
{
    /// <summary>
    /// DizzyTarget has no Path, Category, Kind or Grammar override of its own. It is used as the
    /// element type in DizzyTargetsParameters.Configure.
    /// </summary>
    public NetObjectReference? Character { get; set; }

    protected override void Configure()
    {
        // Each element uses handle index 1, while the outer array uses index 0; both are
        // registered under the TargetedShooterCharacters name.
        AddPropertyHandle(1, "TargetedShooterCharacters", x => x.Character).ObjectNetGuid();
    }
}

/// <summary>
/// MulticastPlayProjectileAudio
/// </summary>
internal sealed class DizzyTargetsParameters : ExportGroupDescriptor<DizzyTargetsParameters>
{
    public override string Path { get; } = "/Game/Characters/AggroBot/S0/Ability_E/Projectile_E_Aggrobot_DiscTurret_PowerWave.Projectile_E_Aggrobot_DiscTurret_PowerWave_C:MulticastPlayProjectileAudio";

    public override ExportCategory Categories { get; } = ExportCategory.Property;

    public override ExportGroupKind Kind { get; } = ExportGroupKind.Ability;

    public override FieldStreamGrammar Grammar { get; } = FieldStreamGrammar.RepLayout;

    /// <summary>
    /// Null by default until the array handle is read.
    /// </summary>
    public DizzyTarget[]? Targets { get; set; }

    protected override void Configure()
    {
        AddPropertyHandle(0, "TargetedShooterCharacters", x => x.Targets).RepLayoutDynamicArray<DizzyTarget>();
    }
}
