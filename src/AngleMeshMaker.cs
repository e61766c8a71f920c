// Stand-in for the mesh maker that draws a hero's attack and invulnerable cones: keeps the cone's angle and radius, builds no mesh.
using UnityEngine;

/// <summary>
/// A cone mesh of the given width in degrees and radius.
/// </summary>
public class AngleMeshMaker : MonoBehaviour {

    public int angle;
    public float radius;

    public void Setup(int angle, float radius) {
        this.angle = angle;
        this.radius = radius;
    }

}
