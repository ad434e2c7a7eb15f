// Stand-in markers: the project imports these namespaces of the maker's library without using any of their types.
namespace Replay.Encoding.Exceptions { internal static class NamespaceMarker; }
namespace Replay.Unreal.Reflection { internal static class NamespaceMarker; }
namespace Replay.Unreal.Parsing.Properties { internal static class NamespaceMarker; }
namespace Replay.Valorant.Decoding { internal static class NamespaceMarker; }
namespace Replay.Valorant.Distributed { internal static class NamespaceMarker; }
namespace Replay.Valorant.Network.Pawns { internal static class NamespaceMarker; }
namespace Replay.Valorant.Projectiles.Descriptors { internal static class NamespaceMarker; }
