// Stand-in for the other CommunityToolkit.Maui namespaces the code imports (package
// CommunityToolkit.Maui, not served here): nothing in them is called, so each holds only an
// empty marker that lets the code's using directives resolve.
namespace CommunityToolkit.Maui.Core.Extensions { public static class NamespaceMarker { } }

namespace CommunityToolkit.Maui.Extensions { public static class NamespaceMarker { } }

namespace CommunityToolkit.Maui.Behaviors { public static class NamespaceMarker { } }

namespace CommunityToolkit.Maui.Views { public static class NamespaceMarker { } }
