using UnityEngine;

/// <summary>
/// Runs the overmap scene: at Start it makes sure the overmap model exists (a loaded campaign has
/// restored it already) and hands over to the story; each frame it moves the armies while the
/// player has control, counts the campaign time and points the camera.
/// </summary>
public class OvermapHandler : MonoBehaviour {

    /// <summary>
    /// While set, the camera follows this position instead of the cursor.
    /// </summary>
    public static System.Func<Vector3> GetCameraFollowPosition;

    private Transform cameraTransform;

    private void Awake() {
        cameraTransform = transform.Find("Camera");
    }

    private void Start() {
        if (Overmap.regionList == null) Overmap.SpawnInitialHeroes(Overmap.map);
        GetCameraFollowPosition = null;
        OvermapControls.isEnabled = true;
        GameState.autosave = true;
        GameState.OvermapScene_Loaded();
    }

    private void Update() {
        if (OvermapControls.isEnabled) {
            GameState.overmapTimer += Time.deltaTime;
            foreach (Overmap_Roamer roamer in Overmap.roamerList) roamer.Update(Time.deltaTime);
            foreach (Overmap_Hero hero in Overmap.heroList) hero.Update(Time.deltaTime);
        }
        Vector3 follow = GetCameraFollowPosition != null ? GetCameraFollowPosition() : OvermapControls.cursorPosition;
        cameraTransform.position = new Vector3(follow.x, follow.y, cameraTransform.position.z);
    }

}
