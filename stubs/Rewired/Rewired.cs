// Stand-in for the Rewired input library: the code only imports the namespace.
namespace Rewired {
    /// A namespace exists for a referencing assembly only if it holds a type.
    internal static class NamespaceMarker { }
}
