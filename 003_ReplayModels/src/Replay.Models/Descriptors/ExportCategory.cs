namespace Replay.Models.Descriptors;

/// <summary>
/// What a parse profile enables. Ten base flags; every other name is an alias or a union of them,
/// so <c>(ExportCategory)0x3ff</c> is every category.
/// </summary>
[Flags]
public enum ExportCategory
{
    None = 0,
    Actors = 1 << 0,
    Metadata = 1 << 1,
    Rpcs = 1 << 2,
    Ownership = 1 << 3,
    Movement = 1 << 4,
    PlayerState = 1 << 5,
    Orb = 1 << 6,
    GameStateTransform = 1 << 7,
    AbilityLifecycle = 1 << 8,
    WeaponFire = 1 << 9,
    Any = 0x3ff,

    Rpc = Rpcs,
    Function = Rpcs,
    Functions = Rpcs,
    ClassNetCacheFunction = Rpcs,
    Parameters = AbilityLifecycle,
    Property = Metadata,
    Properties = Metadata,
    Journal = WeaponFire,
    Forensic = Ownership,
    ProductionPawnGameplay = Actors,
    Ability = AbilityLifecycle,
    Cosmetic = GameStateTransform,
    Relevant = Ownership,
    Weapon = WeaponFire,
    AmbiguousRuntime = Metadata,
    Obscured = PlayerState,
    FullActor = Actors | Metadata | Ownership | Movement,
    FullComponent = Metadata | Rpcs,

    Behavior = Actors | Rpcs | Ownership | PlayerState,
    Geometry = Movement | GameStateTransform,
    Trajectory = WeaponFire,
    State = Metadata | AbilityLifecycle,
    Economy = Orb,
}

public enum ExportGroupKind
{
    Unknown,
    Actor,
    ActorClassDefault,
    Component,
    Ability,
    FunctionParameters,
    PropertySparseJournalRecord,
    ClassNetCache,
}

/// <summary>How a group's fields are framed in its bunches.</summary>
public enum FieldStreamGrammar
{
    RepLayout,
    ClassNetCache,
    BunchGuarded,
    DescriptorOnly,
    OrderedHandling,
    UltimateSphere,
}
