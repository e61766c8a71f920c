/*
 * Plays a sprite sequence on the Image of the same GameObject. Update adds scaled or unscaled time
 * and steps the frame index forward, or back and forth. Reaching frame 0 fires onLoop and, without
 * loop, parks on the last sprite and deactivates. The public methods restart or jump the index and
 * reset the timer.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageAnimator : MonoBehaviour {
    public delegate void OnLoopDel();
    public Sprite[] frames;
    public int framesPerSecond = 30;
    public bool loop = true;
    public OnLoopDel onLoop;
    public bool useUnscaledDeltaTime;
    public bool pingpong;

    private bool isActive = true;
    private float timer;
    private float timerMax;
    private int currentFrame;
    private Image image;
    private bool increaseForward = true;

    private void Awake() {
        // Seconds per frame: 30 fps gives about 0.033 s.
        timerMax = 1f / framesPerSecond;
        image = GetComponent<Image>();
        image.sprite = frames[currentFrame];
    }

    private void Update() {
        if (!isActive) {
            return;
        }
        timer += useUnscaledDeltaTime ? Time.unscaledDeltaTime : Time.deltaTime;
        bool updateImage = false;
        // A long frame time can advance several frames in one update. Subtracting the interval,
        // rather than zeroing the timer, keeps the leftover time for the next update.
        while (timer >= timerMax) {
            timer -= timerMax;
            // With 4 frames the index runs 0,1,2,3,2,1,0,1,... The forward wrap jumps to Length-2
            // and a backward step below 0 jumps to 1, so the end frames are not shown twice.
            if (pingpong) {
                if (increaseForward) {
                    currentFrame = (currentFrame + 1) % frames.Length;
                    if (currentFrame == 0) {
                        currentFrame = frames.Length - 2;
                        increaseForward = !increaseForward;
                    }
                } else {
                    currentFrame--;
                    if (currentFrame < 0) {
                        currentFrame = 1;
                        increaseForward = !increaseForward;
                    }
                }
            } else {
                currentFrame = (currentFrame + 1) % frames.Length;
            }
            updateImage = true;
            // In ping-pong only the backward pass lands on 0, because the forward wrap is
            // redirected. onLoop runs on each return to 0, before the final sprite is set.
            if (currentFrame == 0) {
                if (!loop) {
                    isActive = false;
                    updateImage = false;
                }

                if (onLoop != null) {
                    onLoop();
                }
                if (!loop) {
                    image.sprite = frames[frames.Length - 1];
                    break;
                }
            }
        }
        if (updateImage) {
            image.sprite = frames[currentFrame];
        }
    }

    public void Setup(Sprite[] frames, int framesPerSecond) {
        this.frames = frames;
        this.framesPerSecond = framesPerSecond;
        timerMax = 1f / framesPerSecond;
        // Restarts at frame 0, so a shorter new array cannot leave the index out of range.
        currentFrame = 0;
        // Uses image without a null check, so calling this before Awake throws.
        image.sprite = frames[0];
        timer = 0f;
    }

    public void PlayStart() {
        timer = 0f;
        currentFrame = 0;
        image.sprite = frames[currentFrame];
        isActive = true;
    }

    public void GoToLastFrame() {
        currentFrame = frames.Length - 1;
        timer = 0f;
        if (image != null) {
            image.sprite = frames[currentFrame];
        }
        // Unlike StopAtLastFrame, this keeps the animation active, so playback continues from the
        // last frame.
        isActive = true;
    }

    public void StopAtLastFrame() {
        currentFrame = frames.Length - 1;
        timer = 0f;
        if (image != null) {
            image.sprite = frames[currentFrame];
        }
        isActive = false;
    }
}
