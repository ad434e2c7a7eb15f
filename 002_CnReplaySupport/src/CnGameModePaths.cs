using Replay.Models.Descriptors;
using Replay.Models.Net;
using Replay.Models.Replay;
using Replay.Valorant.GameState;

/// <summary>Aliases the CN Swiftplay end-of-round credits classes to the bomb-mode descriptors:
///   Swiftplay_EoRCredits_PlayerState → the bomb player-state descriptor
///   Swiftplay_EoRCredits_GameState   → the bomb game-state descriptor
/// They are matched under `/Game/GameModes/_Development/Swiftplay_EndOfRoundCredits/`, as the loaded `_C` class,
/// as the `Default__` object and as the bare `_C` class name. `_ClassNetCache` paths keep their suffix on the
/// aliased path. Every other path falls through to the upstream provider.</summary>
internal sealed class CnGameModePaths : IReplayPathAliasProvider
{
    internal const string SwiftRoot = "/Game/GameModes/_Development/Swiftplay_EndOfRoundCredits/";
    internal const string SwiftPlayer = "Swiftplay_EoRCredits_PlayerState";
    internal const string SwiftGame = "Swiftplay_EoRCredits_GameState";

    private IReplayPathAliasProvider upstream;
    public CnGameModePaths(IReplayPathAliasProvider upstream) => this.upstream = upstream;

    /// <summary>
    /// Matches are exact and case-sensitive, in four forms, e.g. for the player state: the bare
    /// path, "&lt;root&gt;Swiftplay_EoRCredits_PlayerState.Swiftplay_EoRCredits_PlayerState_C",
    /// "Default__Swiftplay_EoRCredits_PlayerState_C" or "Swiftplay_EoRCredits_PlayerState_C".
    /// </summary>
    private static bool Matches(string value, string name) => value == SwiftRoot + name
                                                               || value == SwiftRoot + name + "." + name + "_C"
                                                               || value == "Default__" + name + "_C"
                                                               || value == name + "_C";

    public string? GetAlternatePath(string path)
    {
        // _ClassNetCache paths are matched on their base and keep the suffix on the aliased path.
        // Otherwise fall through to upstream.
        var cache = path.EndsWith("_ClassNetCache", global::System.StringComparison.Ordinal);
        // For example, "Swiftplay_EoRCredits_GameState_C_ClassNetCache" gives the base
        // "Swiftplay_EoRCredits_GameState_C", which maps to the bomb game-state path plus
        // "_ClassNetCache".
        var baseName = cache ? path[..^"_ClassNetCache".Length] : path;
        var target = Matches(baseName, SwiftPlayer) ? new BombPlayerStateDescriptor().Path
                   : Matches(baseName, SwiftGame) ? new BombGameStateDescriptor().Path
                   : null;
        // The CN aliases win over upstream. With no upstream provider, unmatched paths return
        // null.
        return target is null ? upstream?.GetAlternatePath(path) : target + (cache ? "_ClassNetCache" : "");
    }

    internal static DescriptorCatalog Wrap(DescriptorCatalog source)
    {
        // This builds a new catalog and leaves the source untouched. The source's own alias
        // provider becomes upstream, so its aliases still apply.
        var wrapped = new DescriptorCatalog { PathAliasProvider = new CnGameModePaths(source.PathAliasProvider) };
        foreach (var subobject in source.SubobjectClassPaths)
        {
            wrapped.AddSubobjectClassPath(subobject.Key, subobject.Value);
        }

        foreach (var definition in source.ExportGroupDefinitions)
        {
            wrapped.Add(definition);
        }

        foreach (var definition in source.ClassNetCacheDefinitions)
        {
            wrapped.Add(definition);
        }

        return wrapped;
    }
}
