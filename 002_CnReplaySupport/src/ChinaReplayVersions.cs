using Replay.Valorant;

/// <summary>The CN release branches these programs read; Register hands them to the reader's version registry.</summary>
internal static class ChinaReplayVersions
{
    private static readonly string[] Branches = ["++Ares-Core+release-china-13.09"];

    internal static void Register()
    {
        foreach (var branch in Branches) ValorantReplayVersions.Register(branch);
    }

    internal static bool Supported(string branch) => Branches.Contains(branch, StringComparer.Ordinal);
}
