namespace Replay.Models.Version;

/// <summary>The engine branch and network version a replay was recorded with.</summary>
public sealed record ReplayVersion(string Branch, uint NetworkVersion);
