namespace Replay.Models.Replay;

/// <summary>The chunks of a local-file replay, in file order.</summary>
public sealed record ReplayInfo(IReadOnlyList<ReplayChunkInfo> Chunks, int HeaderChunkIndex);

/// <summary>One chunk: its type (0 header, 1 replay data, 2 checkpoint, 3 event) and where its data lies.</summary>
public sealed record ReplayChunkInfo(uint Type, long DataOffset, int SizeInBytes);
