using Replay.Models.Replication;
using Replay.Models.Replication.Communications;
using Replay.Valorant.Network.Pawns;

namespace Vector.Valorant.Support.Interpreters;

internal enum PawnAbilityKind
{
    Prowler,
    Fakeout,
    Gatecrash,
    Wingman,
    Dizzy
}
