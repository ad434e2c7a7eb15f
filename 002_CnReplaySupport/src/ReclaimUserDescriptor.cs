/*
 * Describes the component class at Path and reads two object references from it. Unlike the other
 * descriptors, it sets Kind to Unknown and does not override Grammar.
 */
using global::System.Linq.Expressions;

using global::Replay.Models.Descriptors;
using global::Replay.Models.Net;

using global::Replay.Unreal.Parsing;

/// <summary>
/// Descriptor for InteractableUserComponent
/// </summary>
internal sealed class ReclaimUserDescriptor : ExportGroupDescriptor<ReclaimUserDescriptor>
{
    public override string Path { get; } = "/Script/ShooterGame.InteractableUserComponent";

    public override ExportCategory Categories { get; } = ExportCategory.Property;

    public override ExportGroupKind Kind { get; } = ExportGroupKind.Unknown;

    public NetObjectReference? CurrentUsingComponent { get; set; }

    public NetObjectReference? Character { get; set; }

    protected override void Configure()
    {
        // Uses AddProperty rather than AddPropertyHandle, so no index or name is given. Both
        // values are read as object net GUIDs into NetObjectReference properties.
        AddProperty(x => x.CurrentUsingComponent).ObjectNetGuid();
        AddProperty(x => x.Character).ObjectNetGuid();
    }
}
