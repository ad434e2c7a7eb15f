
/// <summary>
/// Immutable value pairing a Round with StartMs and EndMs; neither bound is validated.
/// </summary>
internal sealed record ReadWindow(int Round, int StartMs, int EndMs);
