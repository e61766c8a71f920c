// Rendering stand-in for the character preview camera: keeps the sheet, the render texture and the animation played; its render is the texture's name.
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

    private Texture2D spriteSheet;

    /// <summary>A square render texture of that size for the camera, and the sheet on the skeleton.</summary>
    public void Setup(Texture2D spriteSheet, int size) {
        renderTexture = new RenderTexture(size, size, 24);
        camera.targetTexture = renderTexture;
        ChangeSpriteSheet(spriteSheet);
    }

    public void ChangeSpriteSheet(Texture2D spriteSheet) {
        this.spriteSheet = spriteSheet;
        skeleton.Find("Body").GetComponent<MeshRenderer>().material.mainTexture = spriteSheet;
    }

    /// <summary>The frame's render: the texture tells which sheet it shows and the way the skeleton faces.</summary>
    private void LateUpdate() {
        renderTexture.name = (spriteSheet == null ? "none" : spriteSheet.name) + " facing " + (Vector2)unitAnimation.GetAnimDir();
    }

}
