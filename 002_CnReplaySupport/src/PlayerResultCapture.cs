/*
 * Turns replay events for two multicast RPCs, player resurrection and heal notification, into
 * observation rows with source and target references plus decode statistics. A row is qualified
 * only when the payload decoded and consumed exactly its bits, the export path matches the
 * expected constant, and every required reference was marked decoded. Any other matching call
 * still produces a row, and its function name's count in Incomplete grows. Rows keep arrival
 * order, take their index as Ordinal and are capped. CheckTypedContract feeds crafted events
 * through Emit and asserts on the resulting rows and on their serialized JSON.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Replay.Models.Descriptors;
using Replay.Models.Events;
using Replay.Unreal.Parsing;
using Replay.Valorant.Combat;
using Replay.Valorant.GameState;

internal sealed record PlayerResultObservation(string Kind, int TimeMs, int Packet, uint Actor, uint Component, uint Channel, string FunctionExportPath, uint SourceReference, uint TargetReference, int Ordinal, bool Qualified, bool Decoded, int PayloadBits, int ParsedBits, string[] DecodedFields, uint? SourcePawnReference = null, uint? CauserReference = null, string? CauserPath = null);

internal sealed class PlayerResultCapture
{
    internal const string ResurrectPath = "/Script/ShooterGame.ShooterGameState:MulticastReceivePlayerResurrectEvent";
    internal const string HealPath = "/Script/ShooterGame.DamageableComponent:MulticastNotifyHeal";
    /// <summary>
    /// Appended in arrival order with no deduplication, so repeated deliveries of one RPC give
    /// separate rows.
    /// </summary>
    internal readonly List<PlayerResultObservation> Rows = [];
    internal readonly Dictionary<string, int> Incomplete = [];

    internal void Emit(ReplayEvent ev)
    {
        if (ev is not RpcReceived rpc || rpc.FunctionName is not ("MulticastReceivePlayerResurrectEvent" or "MulticastNotifyHeal")) return;
        // A negative PayloadBits or any leftover bits fail the envelope; for example, 128 payload
        // bits with 127 parsed is rejected.
        bool envelope = rpc.WasDecoded && rpc.PayloadBits >= 0 && rpc.ParsedBits == rpc.PayloadBits;
        int timeMs = SelectedPrefixReader.Milliseconds(ev.TimeSeconds);
        bool qualified = false;
        if (rpc.Payload is MulticastReceivePlayerResurrectEventParameters resurrection)
        {
            qualified = envelope && rpc.FunctionExportPath == ResurrectPath && resurrection.HasDecoded(nameof(resurrection.ResurrectorPlayer)) && resurrection.HasDecoded(nameof(resurrection.ResurrectedPlayer));
            // A reference that was not marked decoded is written as 0 instead of its default
            // value. Ordinal is Rows.Count before the add, so the first row gets 0.
            Add(new("player-resurrected", timeMs, ev.PacketId, rpc.ActorNetGuid, rpc.ObjectNetGuid, rpc.ChannelIndex, rpc.FunctionExportPath, resurrection.HasDecoded(nameof(resurrection.ResurrectorPlayer)) ? resurrection.ResurrectorPlayer.NetGuid : 0, resurrection.HasDecoded(nameof(resurrection.ResurrectedPlayer)) ? resurrection.ResurrectedPlayer.NetGuid : 0, Rows.Count, qualified, rpc.WasDecoded, rpc.PayloadBits, rpc.ParsedBits, [.. resurrection.DecodedProperties.Order()]));
        }
        else if (rpc.Payload is MulticastNotifyHealParameters { } heal)
        {
            qualified = envelope && rpc.FunctionExportPath == HealPath && heal.HasDecoded(nameof(heal.EventInstigator)) && heal.HasDecoded(nameof(heal.EventInstigatorPawn)) && heal.HasDecoded(nameof(heal.Causer));
            // The target is the receiving actor's GUID rather than a payload field. The pawn,
            // causer and causer path stay null when not decoded. The heal amount is never copied
            // into the row.
            Add(new("heal-received", timeMs, ev.PacketId, rpc.ActorNetGuid, rpc.ObjectNetGuid, rpc.ChannelIndex, rpc.FunctionExportPath, heal.HasDecoded(nameof(heal.EventInstigator)) ? heal.EventInstigator.NetGuid : 0, rpc.ActorNetGuid, Rows.Count, qualified, rpc.WasDecoded, rpc.PayloadBits, rpc.ParsedBits, [.. heal.DecodedProperties.Order()], heal.HasDecoded(nameof(heal.EventInstigatorPawn)) ? heal.EventInstigatorPawn.NetGuid : null, heal.HasDecoded(nameof(heal.Causer)) ? heal.Causer.NetGuid : null, heal.HasDecoded(nameof(heal.Causer)) ? heal.Causer.Path : null));
        }
        // A matching function name whose payload is neither expected type also lands here, because
        // qualified stays false.
        if (!qualified) Incomplete[rpc.FunctionName] = Incomplete.GetValueOrDefault(rpc.FunctionName) + 1;
    }

    private void Add(PlayerResultObservation value)
    {
        // Throws at 16,384 rows instead of dropping, so an oversized replay aborts the capture.
        if (Rows.Count >= 16_384) throw new InvalidDataException("Player recipient event budget exceeded.");
        Rows.Add(value);
    }

    internal static int CheckTypedContract()
    {
        // Every crafted event uses actor 77, object 88, channel 9, and 128 payload and parsed
        // bits, and is marked decoded.
        RpcReceived Event(string name, string path, object payload) => new(1.25f, 7, 77, 88, 9, "/Script/ShooterGame.ShooterGameState", name, path, 0, ExportCategory.AmbiguousRuntime | ExportCategory.Obscured, 128, 128, true, payload, 2, []);
        PlayerResultCapture capture = new();
        MulticastReceivePlayerResurrectEventParameters resurrect = new() { ResurrectorPlayer = new(10), ResurrectedPlayer = new(20) };
        resurrect.MarkDecoded(nameof(resurrect.ResurrectorPlayer)); resurrect.MarkDecoded(nameof(resurrect.ResurrectedPlayer));
        RpcReceived resurrectEvent = Event("MulticastReceivePlayerResurrectEvent", ResurrectPath, resurrect);
        // Two identical deliveries remain separate ordered typed events.
        capture.Emit(resurrectEvent); capture.Emit(resurrectEvent);
        // Rows 2 and 3 are unqualified, one for a failed decode and one for a single unparsed bit.
        capture.Emit(resurrectEvent with { WasDecoded = false });
        capture.Emit(resurrectEvent with { ParsedBits = 127 });
        MulticastReceivePlayerResurrectEventParameters noPawn = new() { ResurrectorPlayer = new(10), ResurrectedPlayer = new(20) };
        noPawn.MarkDecoded(nameof(noPawn.ResurrectorPlayer));
        // Row 4 lacks the resurrected reference, so its target stays 0. Rows 0, 1 and 5 qualify
        // and rows 2 to 4 add 3 to Incomplete.
        capture.Emit(resurrectEvent with { Payload = noPawn });
        MulticastNotifyHealParameters heal = new() { EventInstigator = new(30), EventInstigatorPawn = new(31), Causer = new(40, "/Game/Example/Heal"), Amount = 9876 };
        heal.MarkDecoded(nameof(heal.EventInstigator)); heal.MarkDecoded(nameof(heal.EventInstigatorPawn)); heal.MarkDecoded(nameof(heal.Causer));
        capture.Emit(Event("MulticastNotifyHeal", HealPath, heal));
        PlayerResultObservation[] qualified = capture.Rows.Where(r => r.Qualified).ToArray();
        // An undecoded reference stays zero; a heal targets the receiving actor.
        if (qualified.Length != 3 || capture.Incomplete.Values.Sum() != 3 || qualified[0].SourceReference != 10 || qualified[0].TargetReference != 20 || qualified[0].Ordinal == qualified[1].Ordinal || qualified[2].SourcePawnReference != 31u || qualified[2].TargetReference != 77 || qualified[2].CauserReference != 40u || !qualified.All(r => r.Decoded && r.PayloadBits == 128 && r.ParsedBits == 128) || capture.Rows.Single(r => r.Ordinal == 4).TargetReference != 0) throw new InvalidDataException("Typed recipient contract check failed.");
        string json = System.Text.Json.JsonSerializer.Serialize(capture.Rows);
        // Amount 9876 is set only on the heal payload, so finding it in the JSON would mean an
        // amount reached the output.
        if (json.Contains("9876", StringComparison.Ordinal)) throw new InvalidDataException("Heal amount leaked into recipient output.");
        // The summary is a fixed string printed after every check has passed.
        Console.WriteLine("{\"passed\":true,\"typedPositiveRows\":3,\"incompleteKeptUnqualified\":3,\"unobservedReferencesNotPromoted\":true,\"repeatedDeliveriesRetained\":true,\"healAmountsEmitted\":false,\"vrfRead\":false}");
        return 0;
    }
}
