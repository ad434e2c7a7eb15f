/*
 * Maps the single boolean handle of the replicated group named by Path to Pulsate, reading it with
 * the RepLayout grammar.
 */
using System.Linq.Expressions;

using Replay.Models.Descriptors;

using Replay.Unreal.Parsing;

/// <summary>
/// Descriptor for MultiCastSetMinimapPulse
/// </summary>
internal sealed class ProwlerPulseParameters : ExportGroupDescriptor<ProwlerPulseParameters>
{
    public override string Path { get; } = "/Game/Characters/BountyHunter/S0/Ability_4/Pawn_BountyHunter_4_WolfHound.Pawn_BountyHunter_4_WolfHound_C:MultiCastSetMinimapPulse";

    public override ExportCategory Categories { get; } = ExportCategory.Property;

    public override ExportGroupKind Kind { get; } = ExportGroupKind.Ability;

    public override FieldStreamGrammar Grammar { get; } = FieldStreamGrammar.RepLayout;

    /// <summary>
    /// Non-nullable, so it reads false when no value has been assigned.
    /// </summary>
    public bool Pulsate { get; set; }

    protected override void Configure()
    {
        // Uses the overload with an explicit bool type argument and no name string, unlike the
        // named handles in the other descriptors.
        AddPropertyHandle<bool>(0, x => x.Pulsate).Bool();
    }
}
