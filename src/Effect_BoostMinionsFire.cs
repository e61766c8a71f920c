// Stand-in for the Inspire combo's fire on a boosted minion: lasts the boost's time, then removes itself; draws nothing.
using UnityEngine;

/// <summary>
/// Burns on a boosted minion until its timer runs out.
/// </summary>
public class Effect_BoostMinionsFire : MonoBehaviour {

    private float timer;

    public void SetTimer(float timer) {
        this.timer = timer;
    }

    private void Update() {
        timer -= Time.deltaTime;
        if (timer <= 0f) {
            Destroy(gameObject);
        }
    }

}
