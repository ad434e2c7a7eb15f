using Replay.Models.Descriptors.Tuples;

namespace Replay.Models.Results;

/// <summary>A net-field export group as the replay declared it.</summary>
public sealed record ReplayExportGroupSummary(string PathName, IReadOnlyList<NetFieldExport> Fields);
