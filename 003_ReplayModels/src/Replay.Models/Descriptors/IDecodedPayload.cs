namespace Replay.Models.Descriptors;

/// <summary>A decoded payload; property names are the C# property names of the payload type.</summary>
public interface IDecodedPayload
{
    bool HasDecoded(string propertyName);

    IEnumerable<string> DecodedProperties { get; }
}
