// Stand-in for UnityEngine's RequireComponent attribute, honoured by AddComponent.
namespace UnityEngine {
    [System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : System.Attribute {
        public readonly System.Type[] types;
        public RequireComponent(params System.Type[] types) { this.types = types; }
    }
}
