/*
 * Maps a replay path to an alternate path, which may be null.
 */
namespace Replay.Models.Descriptors;

public interface IReplayPathAliasProvider
{
    string? GetAlternatePath(string path);
}
