// Stand-in for the cakeslice outline effect: the code only imports the namespace.
namespace cakeslice {
    /// A namespace exists for a referencing assembly only if it holds a type.
    internal static class NamespaceMarker { }
}
