/*
 * Runs the player-HUD program (hud FoundationCapture.Main) on the shared sample and on small
 * recordings built for one rule each. Every run passes the recording's path, SHA-256 and byte
 * count, optionally followed by "preview". The tests check row kinds under "t", tick values in
 * milliseconds, the hashed subject and the gunfire rows on stderr. They also check that preview
 * keeps only allow-listed fields and writes a state row only when its data changed, that Swiftplay
 * classes map to Bomb paths, that IndexDataChunks (reached by reflection) indexes the chunk
 * directory, and that bad input is refused with the expected messages.
 */
extern alias hud;
using System.Buffers.Binary;
using System.Collections;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

/// <summary>The player-HUD program (FoundationCapture.Main) on the sample and on recordings made for one rule.</summary>
public class PlayerHudTests
{
    private const string Team = "/Script/ShooterGame.BaseTeamState";
    private const string SwiftGame = "/Game/GameModes/_Development/Swiftplay_EndOfRoundCredits/Swiftplay_EoRCredits_GameState.Swiftplay_EoRCredits_GameState_C";

    /// <summary>
    /// The three identity arguments always come first; a mode word such as "preview" follows them.
    /// </summary>
    private static Run Hud(Recording recording, params string[] more) => Harness.Hud([recording.Path, recording.Sha, recording.Length, .. more]);

    private static JsonElement Data(JsonElement row) => row.GetProperty("data");

    [Fact]
    public void TheFoundationRowsCoverEveryKindWithThinnedMovesAndAHashedSubject()
    {
        var sample = Harness.Sample.Value;
        var run = Hud(sample);
        Assert.True(run.Exit == 0, run.Error);
        Assert.Subset(run.Kinds("t").ToHashSet(), new HashSet<string> { "spawn", "close", "move", "round-phase", "character", "player-state", "team-state", "round-result", "game-state", "spike-state", "spike-rpc", "round-rpc" });
        // Object 1001's moves appear only at ticks 1000 and 1200, which shows moves are thinned.
        // Ticks are milliseconds, as the 1.0 s and 3.0 s frames in the preview test show by coming
        // out as 1000 and 3000.
        Assert.Equal([1000, 1200], run.Where("t", "move").Where(row => Data(row)[0].GetUInt32() == 1001).Select(row => row.GetProperty("tick").GetInt32()));
        // Subject is SHA-256 of the recording's hash plus ":player-one", so the same player hashes
        // to a different subject in a different recording.
        var subject = Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes(sample.Sha + ":player-one")));
        Assert.Equal(subject, Data(Assert.Single(run.Where("t", "player-state"))).GetProperty("fields").GetProperty("Subject").GetString());
        var result = Data(Assert.Single(run.Where("t", "round-result")));
        Assert.Equal((1, 1, "Detonate"), (result.GetProperty("chunk").GetProperty("chunkIndex").GetInt32(), result.GetProperty("count").GetInt32(), result.GetProperty("decoded")[0].GetProperty("result").GetString()));
        Assert.Equal(("complete", "vector-cn-foundation-v1", "upstream-fixed-vector-1/65536"), (run.Last.GetProperty("status").GetString(), run.Last.GetProperty("revision").GetString(), run.Last.GetProperty("unitConversion").GetString()));
        // Gunfire rows go to stderr as JSON lines. The first is a gunfire row with a firing
        // player-state guid of 2001, and the last carries the gunfire revision.
        var gunfire = run.Error.Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(line => JsonDocument.Parse(line).RootElement).ToArray();
        Assert.Equal(("gunfire", 2001u, "vector-cn-gunfire-v1"), (gunfire[0].GetProperty("t").GetString(), gunfire[0].GetProperty("behavior").GetProperty("firingPlayerState").GetProperty("g").GetUInt32(), gunfire[^1].GetProperty("revision").GetString()));
    }

    [Fact]
    public void ThePreviewKeepsTheAllowListedFieldsOfTeamSpawnsAndStateRows()
    {
        var run = Hud(Harness.Sample.Value, "preview");
        Assert.True(run.Exit == 0, run.Error);
        // Preview may only produce these kinds. "" covers rows without "t", such as the closing
        // status row.
        Assert.Subset(new HashSet<string> { "spawn", "character", "player-state", "team-state", "game-state", "round-result", "round-rpc", "" }, run.Kinds("t").ToHashSet());
        Assert.All(run.Where("t", "spawn"), row => Assert.Equal(Team, Data(row).GetProperty("class").GetString()));
        // Only these two player-state fields survive preview, and in this order.
        Assert.Equal(["SpawnedCharacter", "AssignedTeamState"], Data(Assert.Single(run.Where("t", "player-state"))).GetProperty("fields").EnumerateObject().Select(p => p.Name));
        Assert.Equal("vector-cn-preview-v1", run.Last.GetProperty("revision").GetString());
    }

    [Fact]
    public void ThePreviewWritesAStateRowOnlyWhenItsDataChanged()
    {
        // Builds an export event for object 30 that sets TeamRole to "Attacking" and Wins to the
        // given count, using handles 0 and 1 from the export group below.
        object Wins(int wins) => new { export = 3, @object = 30, @class = Team, fields = new object[] { new { handle = 0, @string = "Attacking" }, new { handle = 1, @int = wins } } };
        var recording = Harness.Write(new
        {
            exports = new[] { new { path = Team, fields = new[] { new { handle = 0, name = "TeamRole" }, new { handle = 1, name = "Wins" } } } },
            frames = new[]
            {
                new { time = 1.0, events = new object[] { new { spawn = 3, actor = 30, @class = Team, archetype = "Default__BaseTeamState", path = "" }, Wins(0) } },
                new { time = 2.0, events = new object[] { Wins(0) } },
                new { time = 3.0, events = new object[] { Wins(1) } },
            },
        });
        // The 2.0 s frame repeats Wins(0) unchanged, so preview writes rows only at 1000 and 3000
        // ms, while the full run (next line) writes all three.
        Assert.Equal([1000, 3000], Hud(recording, "preview").Where("t", "team-state").Select(row => row.GetProperty("tick").GetInt32()));
        Assert.Equal(3, Hud(recording).Where("t", "team-state").Length);
    }

    [Fact]
    public void SwiftplayEndOfRoundClassesAreReadAsTheBombModeStates()
    {
        // The constructor gets null here, so these lookups run without whatever it normally takes.
        var paths = new CnGameModePaths(null!);
        // A full Swiftplay class path, a bare ClassNetCache name and a Default__ archetype name
        // all map to the matching Bomb paths. Another class in the same Swiftplay folder maps to
        // nothing.
        Assert.Equal("/Game/GameModes/Bomb/BombGameState.BombGameState_C", paths.GetAlternatePath(SwiftGame));
        Assert.Equal("/Game/GameModes/Bomb/BombPlayerState.BombPlayerState_C_ClassNetCache", paths.GetAlternatePath("Swiftplay_EoRCredits_PlayerState_C_ClassNetCache"));
        Assert.Equal("/Game/GameModes/Bomb/BombPlayerState.BombPlayerState_C", paths.GetAlternatePath("Default__Swiftplay_EoRCredits_PlayerState_C"));
        Assert.Null(paths.GetAlternatePath("/Game/GameModes/_Development/Swiftplay_EndOfRoundCredits/Other.Other_C"));

        var recording = Harness.Write(new
        {
            exports = new[] { new { path = SwiftGame, fields = new[] { new { handle = 0, name = "MatchState" } } } },
            frames = new[] { new { time = 1.0, events = new object[] { new { spawn = 4, actor = 40, @class = SwiftGame, archetype = "", path = "" }, new { export = 4, @object = 40, @class = SwiftGame, fields = new object[] { new { handle = 0, @string = "InProgress" } } } } } },
        });
        // The Swiftplay game state comes out as a game-state row, with MatchState decoded as on
        // the Bomb state.
        var game = Data(Assert.Single(Hud(recording, "preview").Where("t", "game-state")));
        Assert.Equal("InProgress", game.GetProperty("fields").GetProperty("MatchState").GetString());
    }

    private static IList Chunks(byte[] contents)
    {
        try
        {
            // IndexDataChunks is private, so it is called by reflection with (contents, 0, 1). The
            // inner exception is rethrown so that Assert.Throws sees the InvalidDataException
            // itself.
            return (IList)typeof(hud::FoundationCapture).GetMethod("IndexDataChunks", BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, [contents, 0, 1])!;
        }
        catch (TargetInvocationException error)
        {
            throw error.InnerException!;
        }
    }

    /// <summary>
    /// Builds a chunk: the uint type, the signed size, then the words, with the payload zero-filled
    /// up to size. A negative size gives just the 8-byte header.
    /// </summary>
    private static byte[] Chunk(uint type, int size, params uint[] words)
    {
        var bytes = new byte[8 + Math.Max(size, 0)];
        BinaryPrimitives.WriteUInt32LittleEndian(bytes, type);
        BinaryPrimitives.WriteInt32LittleEndian(bytes.AsSpan(4), size);
        for (var i = 0; i < words.Length; i++) BinaryPrimitives.WriteUInt32LittleEndian(bytes.AsSpan(8 + 4 * i), words[i]);
        return bytes;
    }

    [Fact]
    public void TheChunkDirectoryIndexesReplayDataChunksAndRefusesABrokenDirectory()
    {
        // Offsets are 0, 24, 36 and 52, since each chunk takes 8 bytes plus its size. Chunks are
        // numbered from 1 across all types, so the last is index 4. Type 3 is skipped, and the
        // 8-byte type 1 chunk at 36 is left out too. Bytes includes the header, giving 16+8=24 and
        // 20+8=28, and StartMs/EndMs come from the first two words.
        var chunks = Chunks([.. Chunk(1, 16, 500, 900, 8, 8), .. Chunk(3, 4), .. Chunk(1, 8, 1000, 2000), .. Chunk(1, 20, 1000, 2000)]);
        Assert.Equal(["DataChunk { ChunkIndex = 1, Offset = 0, Bytes = 24, StartMs = 500, EndMs = 900 }", "DataChunk { ChunkIndex = 4, Offset = 52, Bytes = 28, StartMs = 1000, EndMs = 2000 }"], chunks.Cast<object>().Select(c => c.ToString()));
        // Three trailing bytes, too few for another chunk header, make the directory invalid.
        Assert.Equal("Invalid chunk directory.", Assert.Throws<InvalidDataException>(() => Chunks([.. Chunk(1, 16), 1, 2, 3])).Message);
        // A header that claims 16 bytes when only 12 follow is refused, and so is a negative size
        // on the next line.
        Assert.Equal("Invalid chunk length.", Assert.Throws<InvalidDataException>(() => Chunks(Chunk(1, 16)[..20])).Message);
        Assert.Equal("Invalid chunk length.", Assert.Throws<InvalidDataException>(() => Chunks(Chunk(1, -1))).Message);
    }

    [Fact]
    public void BadArgumentsAChangedRecordingAndAnotherBranchAreRefused()
    {
        var sample = Harness.Sample.Value;
        // A fourth argument other than "preview" is refused. Failures reach stderr as
        // "ExceptionType: message".
        Assert.Equal("ArgumentException: Expected selected file, SHA256 and byte count.", Harness.Hud(sample.Path, sample.Sha, sample.Length, "full").Error.Trim());
        // A byte count one short of the file gives the length message, and a wrong hash gives the
        // changed-source message.
        Assert.Equal("InvalidDataException: Selected source length changed.", Harness.Hud(sample.Path, sample.Sha, (sample.Bytes - 1).ToString()).Error.Trim());
        Assert.Equal("InvalidDataException: Selected source changed.", Harness.Hud(sample.Path, new string('f', 64), sample.Length).Error.Trim());
        // A recording whose header names a different branch is refused with exit code 1.
        var other = Harness.Write(new { branch = "++Ares-Core+release-11.00", frames = Array.Empty<object>() });
        var refused = Hud(other);
        Assert.Equal((1, "InvalidDataException: Different branch or unsupported container."), (refused.Exit, refused.Error.Trim()));
    }
}
