// Stand-in for the CodeMonkey utilities: the code only imports the namespace.
namespace CodeMonkey.Utils {
    /// A namespace exists for a referencing assembly only if it holds a type.
    internal static class NamespaceMarker { }
}
