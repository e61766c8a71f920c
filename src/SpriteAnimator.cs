// Stand-in for the sprite frame animator of effects (sword slashes, the dash ghost): keeps the frame clock and fires onLoop; there are no frames to show.
using UnityEngine;

/// <summary>
/// Steps through its frames at a fixed rate and calls onLoop each time it wraps to the first frame.
/// </summary>
public class SpriteAnimator : MonoBehaviour {

    public int frameCount = 4;
    public int framesPerSecond = 30;
    public MyUtils.DelVoid onLoop;

    private int currentFrame;
    private float timer;

    private void Update() {
        timer += Time.deltaTime;
        while (timer >= 1f / framesPerSecond) {
            timer -= 1f / framesPerSecond;
            currentFrame = (currentFrame + 1) % frameCount;
            if (currentFrame == 0 && onLoop != null) {
                onLoop();
            }
        }
    }

    public void PlayStart() {
        timer = 0f;
        currentFrame = 0;
    }

}
