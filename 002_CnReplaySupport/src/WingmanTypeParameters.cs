/*
 * Reads one boolean from the RepLayout group at Path, handle 0 named IsUtilityBot, into the
 * IsUtilityBot property.
 */
using global::System.Linq.Expressions;

using global::Replay.Models.Descriptors;

using global::Replay.Unreal.Parsing;

/// <summary>
/// Descriptor for InitializeTypeOfBot.
/// </summary>
internal sealed class WingmanTypeParameters : ExportGroupDescriptor<WingmanTypeParameters>
{
    public override string Path { get; } = "/Game/Characters/AggroBot/S0/Ability_Q/Pawn_Aggrobot_SeekerNade.Pawn_Aggrobot_SeekerNade_C:InitializeTypeOfBot";

    public override ExportCategory Categories { get; } = ExportCategory.Property;

    public override ExportGroupKind Kind { get; } = ExportGroupKind.Ability;

    public override FieldStreamGrammar Grammar { get; } = FieldStreamGrammar.RepLayout;

    /// <summary>
    /// Non-nullable, so a value that is never read leaves it false, the same as an explicit false.
    /// </summary>
    public bool IsUtilityBot { get; set; }

    protected override void Configure()
    {
        // The explicit bool type argument picks the typed overload, the same form as in
        // ProwlerPulseParameters but with a name given.
        AddPropertyHandle<bool>(0, "IsUtilityBot", x => x.IsUtilityBot).Bool();
    }
}
