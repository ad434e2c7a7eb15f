// Stand-in for the maker's game-state descriptors (Replay.Valorant.GameState), written from their callers;
// stubs/README.md lists their paths, fields and encodings.
using Replay.Models.Descriptors;
using Replay.Models.Net;
using Replay.Models.Unreal;
using Replay.Unreal.Parsing;

namespace Replay.Valorant.GameState;

public enum RoundPhase : byte
{
    NotStarted,
    BuyPhase,
    Combat,
    RoundEnding,
    GameEnded,
}

public sealed class BombGameStateDescriptor : ExportGroupDescriptor<BombGameStateDescriptor>
{
    public override string Path => "/Game/GameModes/Bomb/BombGameState.BombGameState_C";
    public override ExportCategory Categories => ExportCategory.Behavior | ExportCategory.State;
    public override ExportGroupKind Kind => ExportGroupKind.Actor;

    public string? MatchState { get; set; }
    public string? CompletionState { get; set; }
    public int? WinningTeam { get; set; }
    public int? RoundNumber { get; set; }
    public RoundPhase? Phase { get; set; }
    public string? BombState { get; set; }
    public double? ReplicatedWorldTimeSecondsDouble { get; set; }
    public float? DisplayRemainingTime { get; set; }
    public float? StateRemainingTime { get; set; }
    public float? GamePhaseElapsedTime { get; set; }
    public double? AuthGameplayStartTimestamp { get; set; }
    public double? AuthGameplayEndTimestamp { get; set; }
    public RoundParticipantsInfo?[]? RoundParticipantsInfos { get; set; }
    public object? RoundResults { get; set; }

    protected override void Configure()
    {
        AddProperty(x => x.MatchState).Decoder(PrimitiveDecoders.String);
        AddProperty(x => x.CompletionState).Decoder(PrimitiveDecoders.String);
        AddProperty(x => x.WinningTeam).Decoder(PrimitiveDecoders.Int);
        AddProperty(x => x.RoundNumber).Decoder(PrimitiveDecoders.Int);
        AddProperty(x => x.Phase).Decoder(PrimitiveDecoders.Byte);
        AddProperty(x => x.BombState).Decoder(PrimitiveDecoders.String);
        AddProperty(x => x.ReplicatedWorldTimeSecondsDouble).Double();
        AddProperty(x => x.DisplayRemainingTime).Decoder(PrimitiveDecoders.Float);
        AddProperty(x => x.StateRemainingTime).Decoder(PrimitiveDecoders.Float);
        AddProperty(x => x.GamePhaseElapsedTime).Decoder(PrimitiveDecoders.Float);
        AddProperty(x => x.AuthGameplayStartTimestamp).Double();
        AddProperty(x => x.AuthGameplayEndTimestamp).Double();
        AddProperty(x => x.RoundParticipantsInfos).RepLayoutDynamicArray<RoundParticipantsInfo>();
        AddProperty(x => x.RoundResults).Decoder(RoundResultsDecoder.Instance);
    }
}

public sealed class RoundParticipantsInfo : ExportGroupDescriptor<RoundParticipantsInfo>
{
    public NetObjectReference? PlayerState { get; set; }
    public int? TeamId { get; set; }

    protected override void Configure()
    {
        AddProperty(x => x.PlayerState).ObjectNetGuid();
        AddProperty(x => x.TeamId).Decoder(PrimitiveDecoders.Int);
    }
}

/// <summary>One round's result as the round-results array replicates it.</summary>
public sealed class RoundResultEntry : ExportGroupDescriptor<RoundResultEntry>
{
    public int? RoundNumber { get; set; }
    public int? WinningTeam { get; set; }
    public string? WinningTeamRole { get; set; }
    public string? RoundResult { get; set; }

    protected override void Configure()
    {
        AddProperty(x => x.RoundNumber).Decoder(PrimitiveDecoders.Int);
        AddProperty(x => x.WinningTeam).Decoder(PrimitiveDecoders.Int);
        AddProperty(x => x.WinningTeamRole).Decoder(PrimitiveDecoders.String);
        AddProperty(x => x.RoundResult).Decoder(PrimitiveDecoders.String);
    }
}

/// <summary>A delta of the round-results array: how many entries it declares and the entries it delivered.</summary>
public sealed record AresRoundResultsUpdate(int DeclaredCount, IReadOnlyList<RoundResultEntry> Updates);

/// <summary>The round-results array (a dynamic array of <see cref="RoundResultEntry"/>) as an <see cref="AresRoundResultsUpdate"/>.</summary>
public sealed class RoundResultsDecoder : IFieldDecoder, IFieldDecoderDescriptor
{
    public static readonly RoundResultsDecoder Instance = new();

    public DecodedFieldValue Decode(ref FieldDecodeContext context, Replay.Encoding.Archives.FBitArchive archive)
    {
        var entries = (RoundResultEntry?[])RepLayoutArrayDecoders.DynamicArray<RoundResultEntry>().Decode(ref context, archive).ObjectValue!;
        return DecodedFieldValue.FromObject(new AresRoundResultsUpdate(entries.Length, entries.OfType<RoundResultEntry>().ToArray()));
    }
}

public sealed class BombPlayerStateDescriptor : ExportGroupDescriptor<BombPlayerStateDescriptor>
{
    public override string Path => "/Game/GameModes/Bomb/BombPlayerState.BombPlayerState_C";
    public override ExportCategory Categories => ExportCategory.PlayerState;
    public override ExportGroupKind Kind => ExportGroupKind.Actor;

    public bool? UltimateActive { get; set; }

    protected override void Configure() => AddProperty("bUltimateActive", x => x.UltimateActive).Bool();
}

/// <summary>The planted spike.</summary>
public sealed class TimedBombDescriptor : ExportGroupDescriptor<TimedBombDescriptor>
{
    public override string Path => "/Game/Equippables/Bomb/TimedBomb.TimedBomb_C";
    public override ExportCategory Categories => ExportCategory.State;
    public override ExportGroupKind Kind => ExportGroupKind.Actor;

    public bool? Defused { get; set; }
    public float? TimeRemainingToExplode { get; set; }
    public NetObjectReference? Planter { get; set; }

    protected override void Configure()
    {
        AddProperty("bDefused", x => x.Defused).Bool();
        AddProperty(x => x.TimeRemainingToExplode).Decoder(PrimitiveDecoders.Float);
        AddProperty(x => x.Planter).ObjectNetGuid();
    }
}

/// <summary>The parameters of MulticastSetPhase and ClientRoundStart.</summary>
public sealed class RoundPhaseParameters(string functionExportPath) : ExportGroupDescriptor<RoundPhaseParameters>
{
    public override string Path => functionExportPath;
    public override ExportCategory Categories => ExportCategory.Rpcs;
    public override ExportGroupKind Kind => ExportGroupKind.FunctionParameters;
    public override object CreatePayloadInstance() => new RoundPhaseParameters(functionExportPath);

    public RoundPhase? NewPhase { get; set; }
    public int? NewRoundNumber { get; set; }

    protected override void Configure()
    {
        AddProperty(x => x.NewPhase).Decoder(PrimitiveDecoders.Byte);
        AddProperty(x => x.NewRoundNumber).Decoder(PrimitiveDecoders.Int);
    }
}

/// <summary>The parameters of the spike events (BombPlanted, BombDefused, BombDetonated).</summary>
public sealed class BombEventParameters(string functionExportPath) : ExportGroupDescriptor<BombEventParameters>
{
    public override string Path => functionExportPath;
    public override ExportCategory Categories => ExportCategory.State;
    public override ExportGroupKind Kind => ExportGroupKind.FunctionParameters;
    public override object CreatePayloadInstance() => new BombEventParameters(functionExportPath);

    public NetObjectReference? Instigator { get; set; }
    public FVector? Location { get; set; }

    protected override void Configure()
    {
        AddProperty(x => x.Instigator).ObjectNetGuid();
        AddProperty(x => x.Location).FVector();
    }
}
