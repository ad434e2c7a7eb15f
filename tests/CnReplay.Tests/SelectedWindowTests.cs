/*
 * Runs the selected-window program through the harness and checks the JSON lines it prints, using
 * either the sample recording or small recordings written for one rule. Each run passes a mode
 * flag, the recording path, a kind, the recording's SHA and byte length, and a list of round
 * windows. A successful run exits with 0 and prints rows, then a final complete line whose count
 * covers the rows before it. A refused run exits with 1, prints an error message and prints no
 * rows. Further tests pin the identity and branch checks, where a read stops, and the motion class
 * filter.
 */
using System.Text.Json;

/// <summary>The selected-window program (Program.Main) on the sample recording and on recordings made for one rule.</summary>
public class SelectedWindowTests
{
    /// <summary>
    /// Windows are comma-separated round:start:end entries in milliseconds. Opening covers round 1
    /// from 0 to 60000, Late starts round 2 at 1000, and Disjoint joins round 1 from 1000 to 30000
    /// with round 2 from 30000 to 60000.
    /// </summary>
    private const string Opening = "1:0:60000", Late = "2:1000:60000", Disjoint = "1:1000:30000,2:30000:60000";
    /// <summary>
    /// Full class path of a profile that the motion kind accepts; the class filter test uses it
    /// both as a valid entry and, repeated, as a duplicate.
    /// </summary>
    private const string Smoke = "/Game/Characters/Pandemic/S0/Ability_4/Projectile_Pandemic_4_SmokeGrenade.Projectile_Pandemic_4_SmokeGrenade_C";

    /// <summary>
    /// Every run reads the same lazily built sample and names it by its own SHA and length, so only
    /// the kind, the windows and any extra arguments vary between cases.
    /// </summary>
    private static Run Selected(string kind, string windows, params string[] more)
    {
        var sample = Harness.Sample.Value;
        return Harness.Support(["--selected", sample.Path, kind, sample.Sha, sample.Length, windows, .. more]);
    }

    /// <summary>
    /// These kinds end with a line whose kind is "complete" and whose schema names the output
    /// contract. Every listed row kind must appear in the output, which may hold more. The line's
    /// emitted count must equal the number of rows before it: with 12 lines printed, emitted is 11.
    /// A kind can report a different schema per window shape, as fragment does for Late and
    /// Disjoint.
    /// </summary>
    [Theory]
    [InlineData("motion", Opening, "vector-cn-source-motion-v1", "spawn,reference,movement,stop,close,effectStart,effectEnd,phase,functionReference,componentFlag,remoteMovement")]
    [InlineData("fragment", Late, "vector-cn-fragment-v1", "effectArray,effectState,effectFloat,effectEnd,effectRpc,stop")]
    [InlineData("fragment", Disjoint, "vector-cn-fragment-match-v1", "effectArray,effectEnd")]
    [InlineData("kayo-knife", Late, "vector-cn-kayo-knife-v1", "knifeRpc,suppressedStart,suppressedEnd,oneShot,effectObject,effectFloat")]
    [InlineData("kayo-knife", Disjoint, "vector-cn-kayo-knife-match-v1", "knifeRpc,suppressedStart")]
    [InlineData("flash-origin", Opening, "vector-cn-flash-effect-vectors-v1", "receiverEffect,receiverVector")]
    [InlineData("flash-origin-rest", Disjoint, "vector-cn-flash-effect-vectors-v1", "receiverEffect,receiverVector")]
    [InlineData("displacement", Opening, "vector-cn-displacement-prefix-v1", "spawn,reference,movement,selectedPoint,rpc,effect,close")]
    [InlineData("paranoia", Opening, "vector-cn-paranoia-prefix-v1", "owner,cast,movement,targetStart,activation,hit,targetEnd,ended")]
    [InlineData("prowler", Opening, "vector-cn-prowler-prefix-v1", "spawn,movement,pulse,effect,effectEnd")]
    [InlineData("fakeout", Opening, "vector-cn-fakeout-prefix-v1", "spawn,blindEntry")]
    [InlineData("gatecrash", Opening, "vector-cn-gatecrash-prefix-v1", "spawn,gateRpc,position")]
    [InlineData("gatecrash-stationary", Late, "vector-cn-gatecrash-selected-window-v1", "gateRpc")]
    [InlineData("wingman", Late, "vector-cn-wingman-selected-window-v1", "wingmanRpc,wingmanType,position,hidden,effect")]
    [InlineData("wingman-rest", Disjoint, "vector-cn-wingman-selected-window-v1", "wingmanRpc,wingmanType")]
    [InlineData("dizzy", Opening, "vector-cn-dizzy-prefix-v1", "dizzyRpc,object-export,use-reference,effect,movement")]
    [InlineData("dizzy-round", Late, "vector-cn-dizzy-selected-window-v2", "dizzyRpc,use-reference")]
    [InlineData("dizzy-rest", Disjoint, "vector-cn-dizzy-selected-window-v2", "dizzyRpc,use-reference")]
    [InlineData("gekko-recovery", Opening, "vector-cn-gekko-recovery-prefix-v1", "dizzyRpc,effect")]
    [InlineData("curveball-match", Disjoint, "vector-cn-curveball-match-v1", "projectile,throwEffect,explosionCandidate,receiverEffect,blindEntry")]
    public void PrefixKindsPrintTheirRowsThenTheirCompleteLine(string kind, string windows, string schema, string rows)
    {
        var run = Selected(kind, windows);
        Assert.True(run.Exit == 0, run.Error);
        Assert.Equal(("complete", schema), (run.Last.GetProperty("kind").GetString(), run.Last.GetProperty("schema").GetString()));
        Assert.Subset(run.Kinds().ToHashSet(), rows.Split(',').ToHashSet());
        Assert.Equal(run.Rows.Length - 1, run.Last.GetProperty("emitted").GetInt32());
        // Gekko recovery must print no movement rows. The superset check above only requires the
        // listed kinds to appear, so it would not catch an extra movement row.
        if (kind == "gekko-recovery") Assert.DoesNotContain("movement", run.Kinds());
    }

    /// <summary>
    /// Full-read kinds shape their complete line differently: type is "complete", kind carries the
    /// schema, status must be "Completed", and the row count is in observations rather than
    /// emitted. All of these cases run with the Opening window.
    /// </summary>
    [Theory]
    [InlineData("arrows", "vector-cn-sova-window-v1", "spawn,reference,movement,stopRpc,close")]
    [InlineData("recon", "vector-cn-recon-window-v1", "roundPhase,ownerObserved,targetEffect,targetEffectEnd")]
    [InlineData("curveball", "vector-cn-curveball-window-v1", "projectile,throwEffect,explosionCandidate,blindEntry")]
    [InlineData("flashdrive", "vector-cn-flashdrive-windows-v1", "projectile,explosionCandidate,blindEntry")]
    [InlineData("summit-flashes", "vector-cn-summit-flashes-v1", "projectile,projectileOwner,explosionCandidate,blindEntry")]
    [InlineData("hush-redirect", "vector-cn-hush-redirect-v1", "projectile,projectileOwner,selectedPoint,movement,redirectRpc,explosionCandidate,blindEntry")]
    public void FullReadKindsPrintTheirRowsThenTheirCompleteLine(string kind, string schema, string rows)
    {
        var run = Selected(kind, Opening);
        Assert.True(run.Exit == 0, run.Error);
        Assert.Equal(("complete", schema, "Completed"), (run.Last.GetProperty("type").GetString(), run.Last.GetProperty("kind").GetString(), run.Last.GetProperty("status").GetString()));
        Assert.Subset(run.Kinds().ToHashSet(), rows.Split(',').ToHashSet());
        Assert.Equal(run.Rows.Length - 1, run.Last.GetProperty("observations").GetInt32());
    }

    /// <summary>
    /// Each refusal must exit with 1, print no rows, and carry the message after a colon and a
    /// space. The cases show which shapes each kind rejects. Fragment rejects Opening and motion
    /// rejects Late. Windows are also refused for a gap between rounds, an end of 250000, or a
    /// start of 0 where the kind needs a later start. Prowler accepts the 250000 end but then fails
    /// because the sample ends first. Repeated rounds, overlaps and empty windows get their own
    /// message, and an unknown kind gets the general selection message.
    /// </summary>
    [Theory]
    [InlineData("fragment", Opening, "Expected a bounded, contiguous opening round selection.")]
    [InlineData("motion", Late, "Expected a bounded, contiguous opening round selection.")]
    [InlineData("motion", "1:0:30000,3:30000:60000", "Expected a bounded, contiguous opening round selection.")]
    [InlineData("motion", "1:0:250000", "Expected a bounded, contiguous opening round selection.")]
    [InlineData("flash-origin-rest", "1:0:30000,2:30000:60000", "Expected a bounded, contiguous opening round selection.")]
    [InlineData("wingman-rest", "1:1000:200000", "Expected a bounded, contiguous opening round selection.")]
    [InlineData("dizzy-round", "2:0:60000", "Expected a bounded, contiguous opening round selection.")]
    [InlineData("prowler", "1:0:250000", "The recording ended before a native event certified the selected boundary.")]
    [InlineData("motion", "1:0:30000,1:30000:60000", "Invalid or overlapping round windows.")]
    [InlineData("motion", "1:0:30000,2:20000:40000", "Invalid or overlapping round windows.")]
    [InlineData("motion", "1:30000:30000", "Invalid or overlapping round windows.")]
    [InlineData("teleport", Opening, "Invalid local replay selection.")]
    public void WindowsOutsideAKindsShapesAreRefused(string kind, string windows, string error)
    {
        var run = Selected(kind, windows);
        Assert.Equal(1, run.Exit);
        Assert.Contains(": " + error, run.Error);
        Assert.Empty(run.Rows);
    }

    [Fact]
    public void OnlyTheNamedRecordingIsRead()
    {
        var sample = Harness.Sample.Value;
        // A digest of the right length and form, but not the sample's.
        var other = new string('0', 64);
        Assert.Contains("InvalidDataException: Unsupported source identity.", Harness.Support("--selected", sample.Path, "motion", other, sample.Length, Opening).Error);
        // Identity covers the byte count as well: a length one byte larger than the file is
        // refused the same way.
        Assert.Contains("InvalidDataException: Unsupported source identity.", Harness.Support("--selected", sample.Path, "motion", sample.Sha, (sample.Bytes + 1).ToString(), Opening).Error);
        // An uppercase form of the right SHA fails the argument check instead, so case is not
        // folded before the digest is compared.
        Assert.Contains("Invalid local replay selection.", Harness.Support("--selected", sample.Path, "motion", sample.Sha.ToUpperInvariant(), sample.Length, Opening).Error);
        // Without --selected, the older argument order is still parsed. Recon fails on the
        // identity check alone, with nothing else in the error text. Motion is refused for lacking
        // a selection and windows.
        var legacy = Harness.Support(sample.Path, "0", "60000", "recon");
        Assert.Equal((1, "InvalidDataException: Unsupported source identity."), (legacy.Exit, legacy.Error.Trim()));
        Assert.Contains("Expected a selected VRF and bounded replay-time windows.", Harness.Support(sample.Path, "0", "60000", "motion").Error);
    }

    /// <summary>
    /// With a 1:0:20000 window, every row has a time from 0 to 19999, so the end is exclusive. The
    /// complete line reports observedMs 20000 from a packet later than the last row's packet, so
    /// the read went one event past the window to confirm its end.
    /// </summary>
    [Fact]
    public void AReadStopsAtTheFirstEventPastTheLastWindow()
    {
        var run = Selected("motion", "1:0:20000");
        var complete = run.Last;
        Assert.Equal(20000, complete.GetProperty("observedMs").GetInt32());
        Assert.All(run.Rows[..^1], row => Assert.InRange(row.GetProperty("timeMs").GetInt32(), 0, 19999));
        Assert.True(complete.GetProperty("packet").GetInt32() > run.Rows[^2].GetProperty("packet").GetInt32());
    }

    [Fact]
    public void OtherBranchesAreRefused()
    {
        // A one-frame recording under a branch string other than the supported one, holding a
        // single spawn of the smoke class.
        var replay = Harness.Write(new { branch = "++Ares-Core+release-11.00", frames = new[] { new { time = 1.0, events = new object[] { new { spawn = 1, actor = 5, @class = Smoke, archetype = "", path = "" } } } } });
        // The same branch mismatch is reported with different messages for a prefix kind and for a
        // full-read kind.
        Assert.Contains("Different branch or unsupported replay container.", Harness.Support("--selected", replay.Path, "motion", replay.Sha, replay.Length, Opening).Error);
        Assert.Contains("The selected recording did not match the supported CN branch.", Harness.Support("--selected", replay.Path, "arrows", replay.Sha, replay.Length, Opening).Error);
    }

    [Fact]
    public void MotionReadsOnlyTheChosenDistinctKnownClasses()
    {
        // --classes takes a JSON array of class paths. With only the smoke class, the output holds
        // exactly its spawn, reference, movement, stop and close rows, in that order, before the
        // complete line, and every row names that class.
        var run = Selected("motion", Opening, "--classes", JsonSerializer.Serialize(new[] { Smoke }));
        Assert.Equal(["spawn", "reference", "movement", "stop", "close", "complete"], run.Kinds());
        Assert.All(run.Rows[..^1], row => Assert.Equal(Smoke, row.GetProperty("classPath").GetString()));
        // An unknown path and a repeated known path get the same refusal, and JSON null counts as
        // missing. A string of 16,385 blanks is refused for its size, judged on the raw text.
        Assert.Contains("Motion classes must be distinct known profiles.", Selected("motion", Opening, "--classes", "[\"/Game/Characters/Nobody.Nobody_C\"]").Error);
        Assert.Contains("Motion classes must be distinct known profiles.", Selected("motion", Opening, "--classes", JsonSerializer.Serialize(new[] { Smoke, Smoke })).Error);
        Assert.Contains("Missing motion classes.", Selected("motion", Opening, "--classes", "null").Error);
        Assert.Contains("Motion selection is too large.", Selected("motion", Opening, "--classes", new string(' ', 16_385)).Error);
    }
}
