// Rendering stand-in for the character preview camera: keeps the sheet, the render texture and the animation played; draws nothing.
using UnityEngine;

/// <summary>
/// A camera looking at a skeleton that plays its animations (the sheet on its "Body"), rendered into
/// a texture that the character windows show (prefab pfSkeleton_Camera).
/// </summary>
public class Skeleton_Camera : MonoBehaviour {

    public Camera camera;
    public Transform skeleton;
    public UnitAnimation unitAnimation;
    public RenderTexture renderTexture;

    /// <summary>A square render texture of that size for the camera, and the sheet on the skeleton.</summary>
    public void Setup(Texture2D spriteSheet, int size) {
        renderTexture = new RenderTexture(size, size, 24);
        camera.targetTexture = renderTexture;
        ChangeSpriteSheet(spriteSheet);
    }

    public void ChangeSpriteSheet(Texture2D spriteSheet) {
        skeleton.Find("Body").GetComponent<MeshRenderer>().material.mainTexture = spriteSheet;
    }

}
