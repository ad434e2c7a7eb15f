// The project imports Replay.Models.Replication and Replay.Models.Replication.Communications without using any
// of their types; this marker makes both namespaces exist.
namespace Replay.Models.Replication.Communications;

internal static class NamespaceMarker;
