/*
 * Describes one replicated export group, the Path below, read with the RepLayout grammar.
 * Configure binds its single handle to the nullable Destroyed property, which holds null until a
 * value is assigned.
 */
using global::System.Linq.Expressions;

using global::Replay.Models.Descriptors;

using global::Replay.Unreal.Parsing;

/// <summary>
/// Descriptor for Destroyed
/// </summary>
internal sealed class DizzyDestroyedParameters : ExportGroupDescriptor<DizzyDestroyedParameters>
{
    public override string Path { get; } = "/Game/Characters/AggroBot/S0/Ability_E/Projectile_E_Aggrobot_DiscTurret_PowerWave.Projectile_E_Aggrobot_DiscTurret_PowerWave_C:Destroyed Logic";

    public override ExportCategory Categories { get; } = ExportCategory.Property;

    public override ExportGroupKind Kind { get; } = ExportGroupKind.Ability;

    public override FieldStreamGrammar Grammar { get; } = FieldStreamGrammar.RepLayout;

    /// <summary>
    /// Nullable, so a null value is distinct from an explicit false.
    /// </summary>
    public bool? Destroyed { get; set; }

    protected override void Configure()
    {
        // Handle index 0, named Destroyed, is read as a boolean.
        AddPropertyHandle(0, "Destroyed", x => x.Destroyed).Bool();
    }
}
