/*
 * Two descriptors the reader decodes with: one for the bomb-mode player state and one for a team
 * state. Each Configure call binds its own properties to wire decoders. Because both derive from
 * ExportGroupDescriptor<T>, the decoded values land on a fresh instance of the same class, created
 * through Activator.CreateInstance.
 */
using Replay.Models.Descriptors;
using Replay.Models.Net;
using Replay.Unreal.Parsing;
using Replay.Valorant.GameState;

/// <summary>The bomb-mode player state, with the fields the foundation rows report.</summary>
internal sealed class FoundationPlayerState : ExportGroupDescriptor<FoundationPlayerState>
{
    /// <summary>
    /// Reuses BombPlayerStateDescriptor's path, so adding this descriptor to a DescriptorCatalog
    /// replaces whatever descriptor held that path.
    /// </summary>
    public override string Path => new BombPlayerStateDescriptor().Path;
    /// <summary>
    /// Behavior | State sets Actors, Rpcs, Ownership, PlayerState, Metadata and AbilityLifecycle.
    /// Each AddProperty below inherits this set, so ParseProfile.Enables is true for a field when
    /// any one of those flags is enabled.
    /// </summary>
    public override ExportCategory Categories => ExportCategory.Behavior | ExportCategory.State;
    public override ExportGroupKind Kind => ExportGroupKind.Actor;

    public int? PlayerId { get; set; }
    public string? PlayerState { get; set; }
    public string? Subject { get; set; }
    public NetObjectReference? SpawnedCharacter { get; set; }
    public NetObjectReference? PossessedCharacter { get; set; }
    public string? PlayerInfo { get; set; }
    public NetObjectReference? AssignedTeamState { get; set; }

    protected override void Configure()
    {
        // No export name or handle is given, so the field is matched by its export name, which is
        // the property name "PlayerId".
        AddProperty(x => x.PlayerId).Decoder(PrimitiveDecoders.Int);
        AddProperty(x => x.PlayerState).Decoder(PrimitiveDecoders.String);
        AddProperty(x => x.Subject).Decoder(PrimitiveDecoders.String);
        // Uses FieldEncoding.ObjectNetGuid; the reader resolves that encoding to a decoder for the
        // NetObjectReference? property.
        AddProperty(x => x.SpawnedCharacter).ObjectNetGuid();
        AddProperty(x => x.PossessedCharacter).ObjectNetGuid();
        AddProperty(x => x.PlayerInfo).Decoder(PrimitiveDecoders.String);
        AddProperty(x => x.AssignedTeamState).ObjectNetGuid();
    }
}

/// <summary>A team's state: its role and its round wins.</summary>
internal sealed class FoundationTeamState : ExportGroupDescriptor<FoundationTeamState>
{
    /// <summary>
    /// A literal path, unlike the player state, which borrows its path from another descriptor.
    /// </summary>
    public override string Path => "/Script/ShooterGame.BaseTeamState";
    /// <summary>
    /// Only Behavior here; without Metadata, a profile enabling only Metadata or AbilityLifecycle
    /// does not enable these fields.
    /// </summary>
    public override ExportCategory Categories => ExportCategory.Behavior;
    public override ExportGroupKind Kind => ExportGroupKind.Actor;

    public string? InitialRole { get; set; }
    public string? TeamRole { get; set; }
    public int? Wins { get; set; }

    protected override void Configure()
    {
        AddProperty(x => x.InitialRole).Decoder(PrimitiveDecoders.String);
        AddProperty(x => x.TeamRole).Decoder(PrimitiveDecoders.String);
        AddProperty(x => x.Wins).Decoder(PrimitiveDecoders.Int);
    }
}
