namespace Replay.Models.Unreal;

/// <summary>
/// Output information about a collision of a swept component with another object.
/// Mirrors Unreal Engine's FHitResult struct.
/// https://docs.unrealengine.com/5.7/en-US/API/Runtime/Engine/Engine/FHitResult
/// </summary>
public sealed record FHitResult(
    /// <summary>Whether this trace is considered a 'blocking hit', that stops the query.</summary>
    bool BlockingHit,

    /// <summary>
    /// Did this hit start in penetration, so Distance and Time are zero? Initial overlaps will have this as false, but
    /// startPenetrating will be true. Hits that result from a move (non-overlapping or not starting in penetration) will
    /// have this as false also.
    /// </summary>
    bool StartPenetrating,

    /// <summary>
    /// 'Time' of impact along trace direction (ranging from 0.0 to 1.0) if there is a hit, indicating time between
    /// TraceStart and TraceEnd. Not always equal to Distance/Length, for example when swept shape tracing starts in penetration.
    /// </summary>
    float Time,

    /// <summary>
    /// For swept movement (line or shape), the location of the swept geometry (box/sphere/cast at
    /// 'the time of impact'). When hitting a polygon surface, the Location will be in front of the surface by the Radius amount
    /// of the swept shape. Also note that the Location from a sweep test and from a line test (simple ray cast) can differ greatly
    /// due to 'the time of impact' and difference in swept shape vs ray cast.
    /// </summary>
    FVector Location,

    /// <summary>Normal at the hit location. Also see Shape which can provide an actual normal caused by contact with the Shape.</summary>
    FVector Normal,

    /// <summary>
    /// Location in world space of the actual contact of the Shape with the Component, which may be more than just a line trace impact point.
    /// </summary>
    FVector ImpactPoint,

    /// <summary>
    /// Normal at point of impact, when available. For example when Shape is a capsule, the normal encoded here is the normal on the surface of the capsule;
    /// the ImpactNormal encodes the actual normal from the contact. This type of normal is often useful for orienting decals in world space.
    /// </summary>
    FVector ImpactNormal,

    /// <summary>
    /// Start location of the trace. For example for a line trace, this contains the start point of the trace.
    /// </summary>
    FVector TraceStart,

    /// <summary>
    /// End location of the trace; this is NOT where the impact occurred (if any), it's the opposite end of the trace.
    /// </summary>
    FVector TraceEnd,

    /// <summary>
    /// If a swept object initially started in a penetrating state, then this is the amount of penetration.
    /// Note: distance only returns the depth of the first contact along the path, so if you move out and then back into something
    /// along the way, PenetrationDepth may not be the maximum penetration along the trace path.
    /// </summary>
    float PenetrationDepth,

    /// <summary>
    /// Extra data about item that was hit (usually a triangle index).
    /// </summary>
    int Item,

    /// <summary>Physical material that was hit.</summary>
    uint PhysMaterial,

    /// <summary>
    /// Actor hit by the trace.
    /// </summary>
    uint Actor,

    /// <summary>
    /// Actual hit instance in the provided ISMC.
    /// </summary>
    uint Manager,

    /// <summary>
    /// HISM instance index that was hit (if relevant).
    /// </summary>
    int InstanceIndex,

    /// <summary>
    /// PrimitiveComponent hit by the trace.
    /// </summary>
    uint Component,

    /// <summary>
    /// Name of bone (if any) that was hit.
    /// </summary>
    string BoneName,

    /// <summary>
    /// Hit face index. Used by e.g. SkeletalMesh to return the face index for the body instance that was hit.
    /// </summary>
    int FaceIndex,

    /// <summary>
    /// If this is a line trace on a linear spline, stores the index of the component whether or not it is a blocking hit.
    /// If this is a trace on spline mesh, store the index of the mesh.
    /// Values are stored incremented by 1, so -1 = None, 0 = Index 0, etc...
    /// </summary>
    byte ElementIndex
);
