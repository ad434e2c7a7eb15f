namespace Replay.Models.Version;

/// <summary>The engine branch a replay was recorded with.</summary>
public sealed record ReplayVersion(string Branch);
