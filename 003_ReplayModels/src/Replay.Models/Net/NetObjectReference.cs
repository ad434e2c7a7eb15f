namespace Replay.Models.Net;

/// <summary>A replicated object reference: its NetGUID and, where the replay exported it, its path.</summary>
public readonly record struct NetObjectReference(uint NetGuid, string? Path = null);
