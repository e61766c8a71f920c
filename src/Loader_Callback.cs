using UnityEngine;

public class Loader_Callback : MonoBehaviour {

    // Use this for initialization
    void Start () {
        Loader.LevelLoaded();
    }
}
