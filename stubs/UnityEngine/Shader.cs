// Stand-in for UnityEngine.Shader: a named shader; nothing is compiled.
namespace UnityEngine {
    public class Shader : Object {
        private Shader() { }

        public static Shader Find(string name) {
            Shader shader = new Shader();
            shader.name = name;
            return shader;
        }
    }
}
