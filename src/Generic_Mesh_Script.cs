// Stand-in for the batched quad meshes (the dead bodies on "Mesh_Bodies"): keeps each quad's position and material, builds no mesh.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One batched mesh of quads, found by its object's name.
/// </summary>
public class Generic_Mesh_Script : MonoBehaviour {

    private static List<Generic_Mesh_Script> instanceList = new List<Generic_Mesh_Script>();

    public List<Vector3> quadPositionList = new List<Vector3>();
    public List<int> quadMaterialList = new List<int>();

    private void Awake() {
        instanceList.Add(this);
    }

    private void OnDestroy() {
        instanceList.Remove(this);
    }

    /// <summary>
    /// Adds a quad at pos with the material index to the mesh named meshName.
    /// </summary>
    public static void AddGeneric(string meshName, Vector3 pos, float rotation, int material, float depth, Vector3 scale, bool updateMesh = true) {
        foreach (Generic_Mesh_Script genericMesh in instanceList) {
            if (genericMesh.name == meshName) {
                genericMesh.quadPositionList.Add(pos);
                genericMesh.quadMaterialList.Add(material);
            }
        }
    }

}
