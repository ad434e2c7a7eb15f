// Stand-in for the maker's Replay.Valorant.Schema: the record kinds of the stand-in's replay stream (stubs/README.md).
namespace Replay.Valorant.Schema;

public enum StreamRecord : byte
{
    ExportGroup = 1,
    NetGuid = 2,
    Spawn = 3,
    Properties = 4,
    Rpc = 5,
    Close = 6,
}
