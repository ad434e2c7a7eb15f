/*
 * Declares an internal enum of five pawn ability kinds, implicitly numbered zero through four.
 */
using Replay.Models.Replication;
using Replay.Models.Replication.Communications;
using Replay.Valorant.Network.Pawns;


internal enum PawnAbilityKind
{
    Prowler,
    Fakeout,
    Gatecrash,
    Wingman,
    Dizzy
}
