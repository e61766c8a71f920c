// Stand-in for the Inspire combo's ring effect: grows its scale to maxSize, then removes itself; draws nothing.
using UnityEngine;

/// <summary>
/// A ring that widens to maxSize (a diameter) in 0.3 s and is gone 0.2 s later.
/// </summary>
public class Effect_BoostMinionsCircle : MonoBehaviour {

    public float maxSize;
    private float timer;

    private void Update() {
        timer += Time.deltaTime;
        float size = maxSize * Mathf.Min(1f, timer / .3f);
        transform.localScale = new Vector3(size, size, 1f);
        if (timer >= .5f) {
            Destroy(gameObject);
        }
    }

}
