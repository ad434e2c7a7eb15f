/*
 * Runs the support capture program through the harness, one mode per run, and checks the JSON
 * lines it writes, using the sample recording or small recordings built for one rule. Every run
 * ends with a complete line naming the vector-cn-support-v1 contract, the mode and a Completed
 * status. Key reduces the rows before that line to stream-and-kind strings, so each mode's output
 * can be compared as a set. Other tests cover reusing earlier rows below a prefix, how life, blind
 * and native RPC rows are decoded, which arguments and recordings are refused, and the two
 * built-in self-checks.
 */
using System.Text.Json;

/// <summary>The support capture program (SupportCapture.Main, Curvecap) on the sample and on recordings made for one rule.</summary>
public class SupportCaptureTests
{
    private const string Smoke = "/Game/Characters/Pandemic/S0/Ability_4/Projectile_Pandemic_4_SmokeGrenade.Projectile_Pandemic_4_SmokeGrenade_C";
    /// <summary>
    /// Script class whose life and damage RPCs the life test declares through its ClassNetCache and
    /// function exports.
    /// </summary>
    private const string Damageable = "/Script/ShooterGame.DamageableComponent";

    /// <summary>
    /// Prefix "0" with an empty prior list reuses nothing, so by default a mode writes every row it
    /// finds. The sample recording is used unless a built one is given.
    /// </summary>
    private static Run Capture(string mode, string prefix = "0", string prior = "[]", Recording? recording = null)
    {
        var replay = recording ?? Harness.Sample.Value;
        return Harness.Curvecap(replay.Path, replay.Sha, replay.Length, prefix, prior, mode);
    }

    /// <summary>
    /// Reduces a row to one comparable key. A rowType wins first, then any type other than
    /// observation, then an observation's kind when it has no stream; otherwise the key is the
    /// stream and the inner kind joined by a colon. For example, {type: observation, stream:
    /// motion, row: {kind: spawn}} becomes motion:spawn, while {type: life} stays life. The inner
    /// object comes from row when present, else from observation, and its first kind or type
    /// property supplies the value.
    /// </summary>
    private static string Key(JsonElement row) =>
        row.TryGetProperty("rowType", out var rowType) ? rowType.GetString()!
        : row.GetProperty("type").GetString() is not "observation" ? row.GetProperty("type").GetString()!
        : !row.TryGetProperty("stream", out var stream) ? row.GetProperty("kind").GetString()!
        : stream.GetString() + ":" + (row.TryGetProperty("row", out var inner) ? inner : row.GetProperty("observation")).EnumerateObject()
            .First(p => p.Name is "kind" or "type").Value.GetString();

    /// <summary>
    /// With only set to true, the keys of all rows before the complete line must be exactly this
    /// set. With only set to false, each listed key must appear and others may also appear;
    /// complete mode, for instance, must show deep rows, export schemas and several streams, but
    /// may show more.
    /// </summary>
    [Theory]
    [InlineData("skills-life", false, "motion:spawn motion:effectStart motion:remoteMovement knife:knifeRpc fragment:effectEnd curveball:projectile flashdrive:blindEntry summit-flashes:projectile hush-redirect:redirectRpc flash-effect:receiverVector life")]
    [InlineData("complete", false, "deepExport actorSpawn deepGroup deepRpc deepNativeRpc exportSchema deepSummary motion:spawn pawn:pulse paranoia:hit eye:hit player-flags:playerFlag player-results:heal-received life blind ground:component groundMotion:spawn")]
    [InlineData("damage-life", true, "life")]
    [InlineData("blind-state", true, "blind")]
    [InlineData("smoke-state", true, "motion:spawn motion:reference motion:movement motion:stop motion:close")]
    [InlineData("object-state", false, "motion:spawn motion:effectStart motion:effectEnd")]
    [InlineData("object-effect-paths", true, "motion:effectStart")]
    [InlineData("status-state", true, "player-flags:playerFlag")]
    [InlineData("controlled-state", false, "motion:componentFlag motion:remoteMovement motion:effectStart")]
    [InlineData("deployable-state", false, "motion:effectStart ground:component ground:cellularGrid groundMotion:flag")]
    [InlineData("projectile-effect-ends", true, "fragment:effectEnd")]
    [InlineData("pawn-state", false, "pawn:spawn pawn:movement pawn:pulse pawn:effect")]
    [InlineData("pawn-pulses", true, "pawn:pulse")]
    [InlineData("nearsight-state", false, "motion:effectStart paranoia:cast paranoia:hit paranoia:ended")]
    [InlineData("eye-state", false, "motion:effectStart eye:cast eye:hit eye:ended")]
    [InlineData("flash-source-state", false, "motion:spawn motion:sourceParameter")]
    [InlineData("effect-asset-hints", true, "asset-hints")]
    [InlineData("player-results", true, "player-results:player-resurrected player-results:heal-received")]
    [InlineData("ground-state", false, "ground:component ground:cellularGrid ground:phase groundMotion:spawn")]
    [InlineData("ground-extension", true, "ground:cellularGrid ground:phase groundMotion:spawn groundMotion:reference groundMotion:flag groundMotion:close")]
    public void EachModeWritesItsStreamsThenTheCompleteLine(string mode, bool only, string streams)
    {
        var run = Capture(mode);
        Assert.True(run.Exit == 0, run.Error);
        Assert.Equal(("complete", "vector-cn-support-v1", mode, "Completed"), (run.Last.GetProperty("type").GetString(), run.Last.GetProperty("contract").GetString(), run.Last.GetProperty("mode").GetString(), run.Last.GetProperty("status").GetString()));
        var keys = run.Rows[..^1].Select(Key).ToHashSet();
        if (only) Assert.Equal(streams.Split(' ').ToHashSet(), keys);
        else Assert.Subset(keys, streams.Split(' ').ToHashSet());
    }

    /// <summary>
    /// A full smoke-state run first counts smoke rows before 30000 ms. A second run with prefix
    /// 30000 and the smoke class as prior must report that same count as reusedObservations, list
    /// the class in reusedClasses, and write none of those rows. The count must be above zero, so
    /// the test cannot pass on a sample without such rows.
    /// </summary>
    [Fact]
    public void MotionRowsOfPriorClassesBeforeThePrefixAreCountedNotWritten()
    {
        var smokeRows = Capture("smoke-state").Rows.Count(row => row.TryGetProperty("row", out var r) && r.GetProperty("classPath").GetString() == Smoke && r.GetProperty("timeMs").GetInt32() < 30000);
        var run = Capture("smoke-state", "30000", JsonSerializer.Serialize(new[] { Smoke }));
        Assert.True(smokeRows > 0);
        Assert.Equal(smokeRows, run.Last.GetProperty("reusedObservations").GetInt32());
        Assert.Equal(Smoke, run.Last.GetProperty("reusedClasses")[0].GetString());
        Assert.DoesNotContain(run.Rows, row => row.TryGetProperty("row", out var r) && r.GetProperty("classPath").GetString() == Smoke && r.GetProperty("timeMs").GetInt32() < 30000);
    }

    [Fact]
    public void LifeRowsNeedADecodedAliveFieldAndCharacterElseTheyAreCountedIncomplete()
    {
        // The exports give the component's ClassNetCache two functions, then give each function
        // Character at handle 0 and its own alive flag at handle 1. One frame spawns character
        // actor 10 and sends three RPCs from object 11: a full life change, a life change without
        // Character, and a full damage notice.
        var recording = Harness.Write(new
        {
            exports = new object[]
            {
                new { path = Damageable + "_ClassNetCache", fields = new[] { new { handle = 0, name = "MulticastSectionLifeChange" }, new { handle = 1, name = "MulticastNotifyDamage_Base" } } },
                new { path = Damageable + ":MulticastSectionLifeChange", fields = new[] { new { handle = 0, name = "Character" }, new { handle = 1, name = "bAliveOnServer" } } },
                new { path = Damageable + ":MulticastNotifyDamage_Base", fields = new[] { new { handle = 0, name = "Character" }, new { handle = 1, name = "bAliveAfterDamage" } } },
            },
            frames = new[]
            {
                new { time = 1.0, events = new object[]
                {
                    new { spawn = 1, actor = 10, @class = "/Game/Characters/Wushu/Wushu_PC.Wushu_PC_C", archetype = "", path = "" },
                    new { rpc = 1, @object = 11, @class = Damageable, function = "MulticastSectionLifeChange", fields = new object[] { new { handle = 0, guid = 10 }, new { handle = 1, @bool = true } } },
                    new { rpc = 1, @object = 11, @class = Damageable, function = "MulticastSectionLifeChange", fields = new object[] { new { handle = 1, @bool = false } } },
                    new { rpc = 1, @object = 11, @class = Damageable, function = "MulticastNotifyDamage_Base", fields = new object[] { new { handle = 0, guid = 10 }, new { handle = 1, @bool = false } } },
                } },
            },
        });
        // skills-life counts only the two life-change calls. The full call yields one row with
        // character 10, alive true and the field named AliveOnServer. The call without Character
        // is not written; it is tallied as incomplete under its function name.
        var skills = Capture("skills-life", recording: recording);
        var life = Assert.Single(skills.Where("type", "life"));
        Assert.Equal((10u, true, "AliveOnServer"), (life.GetProperty("characterNetGuid").GetUInt32(), life.GetProperty("alive").GetBoolean(), life.GetProperty("aliveField").GetString()));
        Assert.Equal((2, 1, 1), (skills.Last.GetProperty("lifeRpcCallsSeen").GetInt32(), skills.Last.GetProperty("lifeRowsEmitted").GetInt32(), skills.Last.GetProperty("incompleteLifeDecodes").GetProperty("MulticastSectionLifeChange").GetInt32()));
        // damage-life turns the damage notice into the life row, reporting AliveAfterDamage false,
        // while complete mode sees all three calls.
        var damage = Capture("damage-life", recording: recording);
        Assert.Equal(("AliveAfterDamage", false), (Assert.Single(damage.Where("type", "life")).GetProperty("aliveField").GetString(), damage.Where("type", "life")[0].GetProperty("alive").GetBoolean()));
        Assert.Equal(3, Capture("complete", recording: recording).Last.GetProperty("lifeRpcCallsSeen").GetInt32());
    }

    /// <summary>
    /// The sample's blind rows are expected in this causing-actor order, one per active blind. The
    /// first row's actor, component, blind and effect ids, its 1.5 second initial duration and its
    /// duration basis are all pinned.
    /// </summary>
    [Fact]
    public void BlindRowsCarryEachActiveBlindOnceWhateverCausedIt()
    {
        var blinds = Capture("blind-state").Where("type", "blind");
        Assert.Equal([7701u, 8101u, 8201u, 8601u], blinds.Select(b => b.GetProperty("causingActorNetGuid").GetUInt32()));
        var decoy = blinds[0];
        Assert.Equal((1002u, 1202u, 1u, 101ul, 1.5f, "BlindManagerInitialDuration"), (decoy.GetProperty("actorNetGuid").GetUInt32(), decoy.GetProperty("componentNetGuid").GetUInt32(),
            decoy.GetProperty("blindId").GetUInt32(), decoy.GetProperty("effectId").GetUInt64(), decoy.GetProperty("initialDurationSeconds").GetSingle(), decoy.GetProperty("basis").GetString()));
    }

    /// <summary>
    /// Complete mode must write exactly one native RPC row, SetRotation, whose NewRotation
    /// parameter decodes to pitch 10 and yaw 90 within 0.01. The decoder's source is checked by
    /// finding an exportSchema row whose pathName equals that row's function export path. A heal
    /// RPC in the same run reports its Amount field with redacted set.
    /// </summary>
    [Fact]
    public void CompleteModeDecodesPlannedNativeRpcsThroughTheReplaysExportSchema()
    {
        var run = Capture("complete");
        var native = Assert.Single(run.Where("rowType", "deepNativeRpc"));
        Assert.Equal("SetRotation", native.GetProperty("functionName").GetString());
        var parameter = native.GetProperty("fields").GetProperty("parameters")[0];
        Assert.Equal(("NewRotation", true), (parameter.GetProperty("name").GetString(), parameter.GetProperty("decoded").GetBoolean()));
        Assert.Equal(10, parameter.GetProperty("value").GetProperty("pitch").GetDouble(), 0.01);
        Assert.Equal(90, parameter.GetProperty("value").GetProperty("yaw").GetDouble(), 0.01);
        Assert.Contains(run.Where("type", "exportSchema"), s => s.GetProperty("summary").GetProperty("pathName").GetString() == native.GetProperty("functionExportPath").GetString());
        var heal = run.Where("rowType", "deepRpc").Single(row => row.GetProperty("functionName").GetString() == "MulticastNotifyHeal");
        Assert.True(heal.GetProperty("fields").GetProperty("Amount").GetProperty("redacted").GetBoolean());
    }

    [Fact]
    public void BadArgumentsPriorClassesIdentityAndBranchAreRefused()
    {
        var sample = Harness.Sample.Value;
        // A prior path that names no reusable profile, and a prior list of 33 copies of the smoke
        // class, both fail as an invalid reused profile set.
        Assert.Contains("ArgumentException: Invalid reused profile set.", Capture("skills-life", "0", "[\"/Game/Maps/Ascent\"]").Error);
        Assert.Contains("ArgumentException: Invalid reused profile set.", Capture("skills-life", "0", JsonSerializer.Serialize(Enumerable.Repeat(Smoke, 33))).Error);
        // A prefix of 180001 ms and an unknown mode both fall to the general argument message.
        Assert.Contains("ArgumentException: Expected explicit file, SHA, byte count and reusable prefix.", Capture("skills-life", "180001").Error);
        Assert.Contains("ArgumentException: Expected explicit file, SHA, byte count and reusable prefix.", Capture("everything").Error);
        // A 64-character digest that does not match the file is refused as a changed identity,
        // with exit code 1.
        var changed = Harness.Curvecap(sample.Path, new string('a', 64), sample.Length, "0", "[]", "blind-state");
        Assert.Equal(1, changed.Exit);
        Assert.Contains("InvalidDataException: Selected source identity changed.", changed.Error);
        // An empty recording under another branch fails the branch check with its own message.
        var other = Harness.Write(new { branch = "++Ares-Core+release-11.00", frames = Array.Empty<object>() });
        Assert.Contains("InvalidDataException: Unsupported replay branch.", Capture("blind-state", recording: other).Error);
    }

    [Fact]
    public void FieldsTheProfilesNameAreDecodedOnAbilityActorsTheCatalogDoesNotHold()
    {
        // Three ability classes, each declared by the recording's own exports with a single field
        // at handle 0: a reference, a bool and a vector, in that order.
        const string drone = "/Game/Characters/Hunter/S0/Ability_E/Drone/Pawn_Hunter_E_Drone.Pawn_Hunter_E_Drone_C";
        const string alarmbot = "/Game/Characters/Killjoy/S0/Ability_Q/Pawn_Killjoy_Q_StealthAlarmbot.Pawn_Killjoy_Q_StealthAlarmbot_C";
        const string missile = "/Game/Characters/Cashew/S0/Ability_E/AIPawn_Cashew_E_SeekingTargetMissile.AIPawn_Cashew_E_SeekingTargetMissile_C";
        var sent = new (string Class, string Field, object Value)[] { (drone, "Controller", new { handle = 0, guid = 77 }), (alarmbot, "IsBurrowed", new { handle = 0, @bool = true }), (missile, "EndingStrikeLocation", new { handle = 0, vector = new[] { 100.5, -200, 30 } }) };
        // Each class gets a spawn of actor 10 + i and an export update on that actor carrying its
        // one value, all in a single frame.
        var recording = Harness.Write(new
        {
            exports = sent.Select(s => new { path = s.Class, fields = new[] { new { handle = 0, name = s.Field } } }),
            frames = new[] { new { time = 1.0, events = sent.SelectMany((s, i) => new object[] { new { spawn = i + 1, actor = 10 + i, @class = s.Class }, new { export = i + 1, @object = 10 + i, @class = s.Class, fields = new[] { s.Value } } }) } },
        });
        // Keeps only observation payloads that carry a function, which are the field rows. Row
        // then requires exactly one row for each kind and field name.
        var rows = Capture("skills-life", recording: recording).Rows.Where(row => row.TryGetProperty("row", out var r) && r.TryGetProperty("function", out _)).Select(row => row.GetProperty("row")).ToArray();
        JsonElement Row(string kind, string function) => rows.Single(r => r.GetProperty("kind").GetString() == kind && r.GetProperty("function").GetString() == function);
        // The controller reference appears as attachComponent 77 and the bool as a present flag.
        // The vector keeps its exact JSON text, with -200 written without a fraction.
        Assert.Equal(77u, Row("reference", "Controller").GetProperty("attachComponent").GetUInt32());
        Assert.True(Row("flag", "IsBurrowed").GetProperty("valuePresent").GetBoolean());
        Assert.Equal("[100.5,-200,30]", Row("position", "EndingStrikeLocation").GetProperty("vector").GetRawText());
    }

    [Fact]
    public void AGunSpawnMatchesItsProfileByTheFullClassPath()
    {
        // The spawn row must be the only spawn and must carry this full class path unchanged.
        const string gun = "/Game/Characters/Deadeye/S0/Ability_X/Gun_Giantslayer/Gun_Deadeye_X_Giantslayer_Prototype_FireRatePrototype.Gun_Deadeye_X_Giantslayer_Prototype_FireRatePrototype_C";
        var recording = Harness.Write(new { frames = new[] { new { time = 1.0, events = new object[] { new { spawn = 1, actor = 10, @class = gun } } } } });
        var spawn = Assert.Single(Capture("skills-life", recording: recording).Rows, row => row.TryGetProperty("row", out var r) && r.GetProperty("kind").GetString() == "spawn");
        Assert.Equal(gun, spawn.GetProperty("row").GetProperty("classPath").GetString());
    }

    [Fact]
    public void ThePlayerResultSelfCheckPasses()
    {
        // Both self-checks run with a single flag and no recording, and each must exit with 0 and
        // report passed true on its last line.
        var run = Harness.Curvecap("--check-player-results");
        Assert.Equal((0, true), (run.Exit, run.Last.GetProperty("passed").GetBoolean()));
    }

    [Fact]
    public void TheDeepFieldSelfCheckPasses()
    {
        var run = Harness.Curvecap("--check-deep-fields");
        Assert.Equal((0, true), (run.Exit, run.Last.GetProperty("passed").GetBoolean()));
    }
}
