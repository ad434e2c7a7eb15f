/*
 * Exercises the descriptor model through Probe, a small export group with one handled bool field
 * and two reference fields. The tests check how Configure turns into field records, how decoded
 * properties are tracked, how DescriptorCatalog finds groups by path, alias or subobject name, and
 * how owner references are read from a payload. Probe.Configured is static and counts Configure
 * calls across all Probe instances, which lets the first test see when and how often fields are
 * built.
 */
using Replay.Models.Descriptors;
using Replay.Models.Descriptors.Encoding;
using Replay.Models.Net;

public class ModelsTests
{
    private sealed class Probe : ExportGroupDescriptor<Probe>
    {
        public static int Configured;
        public override string Path => "/Game/Test/Probe.Probe_C";
        public override ExportCategory Categories => ExportCategory.Actors | ExportCategory.Ownership;
        public bool? Flag { get; set; }
        public NetObjectReference? Owner { get; set; }
        public NetObjectReference? Instigator { get; set; }

        protected override void Configure()
        {
            Configured++;
            // Field with explicit handle 3, export name bFlag and its own Movement category. The
            // two fields below give no handle, so the test expects a null handle, the property
            // name as export name, and the class's Categories.
            AddPropertyHandle(3, "bFlag", x => x.Flag, ExportCategory.Movement).Bool();
            AddProperty(x => x.Owner).ObjectNetGuid();
            AddProperty(x => x.Instigator).ObjectNetGuid();
        }
    }

    [Fact]
    public void DescriptorRecordsItsFieldsOnceAndTracksDecodedPropertiesByPropertyOrExportName()
    {
        var probe = new Probe();
        var before = Probe.Configured;
        // Configured is read after construction, so a rise of exactly one shows that the first
        // Fields access builds the list once, and the second access returns the same list without
        // calling Configure again.
        Assert.Same(probe.Fields, probe.Fields);
        Assert.Equal(before + 1, Probe.Configured);

        var flag = probe.Fields[0];
        Assert.Equal((3u, "bFlag", "Flag", ExportCategory.Movement), (flag.Handle!.Value, flag.ExportName, flag.PropertyName, flag.Categories));
        Assert.Same(FieldEncoding.Bool, flag.Decoder);
        Assert.Equal(typeof(Probe).GetProperty(nameof(Probe.Flag)), flag.TargetProperty);
        var owner = probe.Fields[1];
        Assert.Equal((null, "Owner", ExportCategory.Actors | ExportCategory.Ownership), (owner.Handle, owner.ExportName, owner.Categories));
        Assert.Same(FieldEncoding.ObjectNetGuid, owner.Decoder);

        Assert.False(probe.HasDecoded("Flag"));
        // Owner is marked twice, yet DecodedProperties keeps one entry in first-marked order:
        // Owner, then Flag. HasDecoded also accepts the export name bFlag for property Flag.
        probe.MarkDecoded("Owner");
        probe.MarkDecoded("Flag");
        probe.MarkDecoded("Owner");
        Assert.True(probe.HasDecoded("bFlag"));
        Assert.Equal(["Owner", "Flag"], probe.DecodedProperties);

        // The payload instance is a separate Probe that starts with no decoded properties, even
        // though the descriptor it came from has some marked.
        var payload = Assert.IsType<Probe>(probe.CreatePayloadInstance());
        Assert.NotSame(probe, payload);
        Assert.Empty(payload.DecodedProperties);
    }

    private sealed class Aliases(string from, string to) : IReplayPathAliasProvider
    {
        /// <summary>
        /// Maps only the one given path and returns null for any other.
        /// </summary>
        public string? GetAlternatePath(string path) => path == from ? to : null;
    }

    [Fact]
    public void CatalogFindsDescriptorsByPathAliasAndSubobjectNameAndReplacesByPath()
    {
        var catalog = new DescriptorCatalog { PathAliasProvider = new Aliases("/Game/Other/Alias.Alias_C", "/Game/Test/Probe.Probe_C") };
        var probe = new Probe();
        catalog.Add(probe);
        catalog.AddSubobjectClassPath("ProbeComponent", probe.Path);
        // The class net cache is registered under the actor path plus "_ClassNetCache" and holds
        // one function, Fire, with handle 1.
        catalog.Add(new ClassNetCacheDescriptor("/Game/Test/Probe.Probe_C_ClassNetCache", [new RpcDescriptor { Name = "Fire", Handle = 1 }]));

        Assert.Same(probe, catalog.FindExportGroup(probe.Path));
        // The same descriptor is found through the alias provider and, on the next line, through
        // the subobject name registered for its path.
        Assert.Same(probe, catalog.FindExportGroup("/Game/Other/Alias.Alias_C"));
        Assert.Same(probe, catalog.FindExportGroup("ProbeComponent"));
        Assert.Null(catalog.FindExportGroup("/Game/Other/Unknown.Unknown_C"));
        Assert.Equal("Fire", Assert.Single(catalog.FindClassNetCache("/Game/Test/Probe.Probe_C_ClassNetCache")!.FunctionFields).Name);
        Assert.Single(catalog.ExportGroupDefinitions);

        var replacement = new Probe();
        // Adding a second Probe with the same path replaces the first as Baseline, so the
        // definition count stays at one.
        catalog.Add(replacement);
        Assert.Same(replacement, Assert.Single(catalog.ExportGroupDefinitions).Baseline);
    }

    [Fact]
    public void OwnerReferencesAreReadOnlyFromDecodedNonZeroReferences()
    {
        var probe = new Probe { Owner = new(7, "/Game/Owner"), Instigator = new(9) };
        probe.MarkDecoded("Owner");
        // Only Owner is marked decoded, so Instigator 9 is ignored even though it is set. The
        // result carries only the net id 7, without the path.
        Assert.Equal(new ActorOwnerReferences(7, null, null), ActorOwnerReferences.Read(probe));

        var zero = new Probe { Owner = new(0) };
        zero.MarkDecoded("Owner");
        // A decoded Owner with id 0 counts as empty, and so does a value that is not a descriptor
        // at all.
        Assert.True(ActorOwnerReferences.Read(zero).IsEmpty);
        Assert.True(ActorOwnerReferences.Read("not a payload").IsEmpty);
    }
}
