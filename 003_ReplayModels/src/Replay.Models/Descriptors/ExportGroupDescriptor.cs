using System.Linq.Expressions;
using System.Reflection;
using Replay.Models.Descriptors.Encoding;

namespace Replay.Models.Descriptors;

/// <summary>
/// Describes one export group (an actor or component class, or a function's parameters): its path, what it is and
/// its fields. An instance is also a payload: the reader decodes into a fresh <see cref="CreatePayloadInstance"/>
/// and marks each property that it sets.
/// </summary>
public class ExportGroupDescriptor : IDecodedPayload
{
    private readonly string? _path;
    private readonly ExportCategory _categories;
    private readonly ExportGroupKind _kind;
    private readonly FieldStreamGrammar _grammar;
    private readonly Type? _payloadType;
    private readonly Func<object>? _payloadFactory;
    private IReadOnlyList<FieldDescriptor>? _fields;
    private List<FieldDescriptor>? _configuring;
    private readonly List<string> _decoded = [];

    protected ExportGroupDescriptor()
    {
    }

    public ExportGroupDescriptor(string path, ExportCategory categories, ExportGroupKind kind, FieldStreamGrammar grammar,
        Type? payloadType, Func<object>? payloadFactory, IEnumerable<FieldDescriptor> fields)
    {
        _path = path;
        _categories = categories;
        _kind = kind;
        _grammar = grammar;
        _payloadType = payloadType;
        _payloadFactory = payloadFactory;
        _fields = fields.ToArray();
    }

    public virtual string Path => _path ?? GetType().Name;

    public virtual ExportCategory Categories => _categories;

    public virtual ExportGroupKind Kind => _kind;

    public virtual FieldStreamGrammar Grammar => _grammar;

    public string GroupPath => Path;

    public ExportCategory Category => Categories;

    public ExportGroupKind GroupKind => Kind;

    public FieldStreamGrammar StableStreamGrammar => Grammar;

    /// <summary>The fields, from the constructor or from a single run of <see cref="Configure"/>.</summary>
    public IReadOnlyList<FieldDescriptor> Fields
    {
        get
        {
            if (_fields is null)
            {
                _configuring = [];
                Configure();
                _fields = _configuring;
                _configuring = null;
            }

            return _fields;
        }
    }

    public IEnumerable<string> DecodedProperties => _decoded;

    protected virtual void Configure()
    {
    }

    protected FieldDescriptorBuilder AddField(FieldDescriptor field)
    {
        (_configuring ?? throw new InvalidOperationException("Fields are added only while the descriptor configures itself.")).Add(field);
        return new(field);
    }

    public virtual object CreatePayloadInstance() =>
        _payloadFactory?.Invoke()
        ?? (_payloadType is null
            ? new ExportGroupDescriptor(Path, Categories, Kind, Grammar, null, null, Fields)
            : Activator.CreateInstance(_payloadType)!);

    /// <summary>Whether a property was decoded, asked by its property name or by its field's export name.</summary>
    public bool HasDecoded(string propertyName) =>
        _decoded.Contains(propertyName)
        || Fields.Any(f => f.ExportName == propertyName && f.PropertyName is { } name && _decoded.Contains(name));

    public void MarkDecoded(string propertyName)
    {
        if (!_decoded.Contains(propertyName))
        {
            _decoded.Add(propertyName);
        }
    }
}

/// <summary>A descriptor whose payload is the descriptor type itself, with its fields bound to its properties.</summary>
public abstract class ExportGroupDescriptor<T> : ExportGroupDescriptor
    where T : ExportGroupDescriptor<T>
{
    protected abstract override void Configure();

    public override object CreatePayloadInstance() => Activator.CreateInstance(typeof(T))!;

    protected FieldDescriptorBuilder AddProperty<TProp>(Expression<Func<T, TProp>> property, ExportCategory? categories = null) =>
        Bind(null, null, property, categories);

    protected FieldDescriptorBuilder AddProperty<TProp>(string exportName, Expression<Func<T, TProp>> property, ExportCategory? categories = null) =>
        Bind(null, exportName, property, categories);

    protected FieldDescriptorBuilder AddPropertyHandle<TProp>(uint handle, Expression<Func<T, TProp>> property, ExportCategory? categories = null) =>
        Bind(handle, null, property, categories);

    protected FieldDescriptorBuilder AddPropertyHandle<TProp>(uint handle, string exportName, Expression<Func<T, TProp>> property, ExportCategory? categories = null) =>
        Bind(handle, exportName, property, categories);

    private FieldDescriptorBuilder Bind<TProp>(uint? handle, string? exportName, Expression<Func<T, TProp>> property, ExportCategory? categories)
    {
        var member = property.Body is UnaryExpression { Operand: MemberExpression inner } ? inner : (MemberExpression)property.Body;
        var target = (PropertyInfo)member.Member;
        return AddField(new FieldDescriptor
        {
            Handle = handle,
            ExportName = exportName ?? target.Name,
            PropertyName = target.Name,
            Categories = categories ?? Categories,
            TargetProperty = target,
        });
    }
}

/// <summary>Chooses the wire encoding of the field that AddProperty or AddPropertyHandle registered.</summary>
public sealed class FieldDescriptorBuilder(FieldDescriptor field)
{
    public FieldDescriptorBuilder ObjectNetGuid() => Decoder(FieldEncoding.ObjectNetGuid);

    public FieldDescriptorBuilder Bool() => Decoder(FieldEncoding.Bool);

    public FieldDescriptorBuilder Double() => Decoder(FieldEncoding.Double);

    public FieldDescriptorBuilder FVector() => Decoder(FieldEncoding.FVector);

    public FieldDescriptorBuilder NormalizedQuaternion() => Decoder(FieldEncoding.NormalizedQuaternion);

    public FieldDescriptorBuilder RepLayoutDynamicArray<TElement>()
        where TElement : ExportGroupDescriptor<TElement>, new() =>
        Decoder(FieldEncoding.RepLayoutDynamicArray(typeof(TElement)));

    public FieldDescriptorBuilder Decoder(IFieldDecoderDescriptor decoder)
    {
        field.Decoder = decoder;
        return this;
    }
}

public sealed class FieldDescriptor
{
    /// <summary>The handle pinned by the descriptor; null when the field is found by its export name.</summary>
    public uint? Handle { get; init; }

    public string ExportName { get; init; } = "";

    public string? PropertyName { get; init; }

    public ExportCategory Categories { get; init; }

    public IFieldDecoderDescriptor? Decoder { get; set; }

    /// <summary>The payload property the value is set on; null for fields built without one.</summary>
    public PropertyInfo? TargetProperty { get; init; }
}
