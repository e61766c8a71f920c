using UnityEngine;

/// <summary>
/// Runs the overmap scene: at Start it makes sure the overmap model exists (a loaded campaign has
/// restored it already) and hands over to the story; each frame it moves the armies while the
/// player has control, counts the campaign time, points the camera and draws the map.
/// </summary>
public class OvermapHandler : MonoBehaviour {

    /// <summary>
    /// While set, the camera follows this position instead of the cursor.
    /// </summary>
    public static System.Func<Vector3> GetCameraFollowPosition;

    private Transform cameraTransform;
    private Transform mapTransform;
    private Transform cursorTransform;

    private void Awake() {
        cameraTransform = transform.Find("Camera");
        mapTransform = transform.Find("Map");
        cursorTransform = transform.Find("Cursor");
    }

    private void Start() {
        if (Overmap.regionList == null) Overmap.SpawnInitialHeroes(Overmap.map);
        GetCameraFollowPosition = null;
        OvermapControls.isEnabled = true;
        OvermapControls.orderingHero = null;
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

    /// <summary>
    /// Draws the map once everything moved: the cursor, and a mark for each node and army, named
    /// after what it is, whose sprite tells whose it is.
    /// </summary>
    private void LateUpdate() {
        cursorTransform.position = OvermapControls.cursorPosition;
        int index = 0;
        foreach (OvermapNode node in Overmap.GetNodeList()) Mark(index++, node.type.ToString(), node.overmapNodeArmyHolder);
        foreach (Overmap_Roamer roamer in Overmap.roamerList) Mark(index++, "Roamer", roamer);
        foreach (Overmap_Convoy convoy in Overmap.convoyList) Mark(index++, "Convoy", convoy);
        foreach (Overmap_Hero hero in Overmap.heroList) Mark(index++, "Knight", hero);
        for (int i = index; i < mapTransform.childCount; i++) mapTransform.GetChild(i).gameObject.SetActive(false);
    }

    private void Mark(int index, string name, IArmyHolder armyHolder) {
        if (index == mapTransform.childCount) new GameObject("Mark", typeof(SpriteRenderer)).transform.SetParent(mapTransform, false);
        Transform mark = mapTransform.GetChild(index);
        mark.name = name;
        mark.gameObject.SetActive(true);
        mark.position = armyHolder.GetPosition();
        mark.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Overmap/" + (armyHolder.IsEnemy() ? "Enemy" : "Player"));
    }

}
