using Replay.Models.Diagnostics;

namespace Replay.Models.Telemetry;

/// <summary>Counts every diagnostic of a read and keeps the first ones; the rest are counted as suppressed.</summary>
public sealed class ReplayDiagnosticLog(int kept = 1000)
{
    private readonly List<ReplayDiagnostic> _diagnostics = [];

    public IReadOnlyList<ReplayDiagnostic> Diagnostics => _diagnostics;

    public int TotalCount { get; private set; }

    public int SuppressedCount => TotalCount - _diagnostics.Count;

    public void Add(ReplayDiagnostic diagnostic)
    {
        TotalCount++;
        if (_diagnostics.Count < kept)
        {
            _diagnostics.Add(diagnostic);
        }
    }
}
