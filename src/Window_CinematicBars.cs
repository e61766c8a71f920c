/*
 * Animates two bars, "Top" and "Bot", by changing their height at a fixed rate each frame. Show
 * sets a target height and a rate. Update moves the height until it reaches the target when
 * showing or zero when hiding, and a finished Hide also deactivates the object.
 */
using UnityEngine;

public class Window_CinematicBars : MonoBehaviour {

    public enum State {
        Show,
        Hide,
    }

    private static Window_CinematicBars instance;

    private RectTransform topTransform;

    private RectTransform botTransform;

    private Vector3 sizeDelta;
    private float timer;
    private float sizeIncPerSecond;
    private float maxSize;
    private bool isActive;
    private State state;

    private void Awake() {
        instance = this;

        transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        transform.GetComponent<RectTransform>().offsetMin = Vector2.zero;
        transform.GetComponent<RectTransform>().offsetMax = Vector2.zero;

        topTransform = transform.Find("Top").GetComponent<RectTransform>();
        botTransform = transform.Find("Bot").GetComponent<RectTransform>();

        sizeDelta = Vector2.zero;

        topTransform.sizeDelta = sizeDelta;
        botTransform.sizeDelta = sizeDelta;

        Hide_Instance();
    }


    private void Update() {
        if (!isActive) return;

        // The rate is signed: positive while showing, negative while hiding.
        sizeDelta.y += sizeIncPerSecond * Time.deltaTime;
        
        topTransform.sizeDelta = sizeDelta;
        botTransform.sizeDelta = sizeDelta;

        switch (state) {
            case State.Show:
                if (sizeDelta.y >= maxSize) {
                    sizeDelta.y = maxSize;
                    topTransform.sizeDelta = sizeDelta;
                    botTransform.sizeDelta = sizeDelta;
                    isActive = false;
                }
                break;
            case State.Hide:
                // Only a finished Hide deactivates the object; a finished Show leaves the bars in
                // place.
                if(sizeDelta.y <= 0) {
                    sizeDelta.y = 0;
                    topTransform.sizeDelta = sizeDelta;
                    botTransform.sizeDelta = sizeDelta;
                    isActive = false;
                    Hide_Instance();
                }
                break;
        }
    }


    /// <summary>
    /// The rate is target over duration: Show(0.5, 150) gives 300 per second and full height after
    /// 0.5 s. For Hide the passed size is replaced with minus the last target, so a Hide(0.5) after
    /// that Show shrinks at -300 per second from the current height. A Show restarts from 0; a Hide
    /// continues from the bars' current height.
    /// </summary>
    private void Show_Instance(float timer, float maxSize, State state) {
        gameObject.SetActive(true);

        if(state == State.Hide) {
            maxSize = -Mathf.Abs(this.maxSize);
        }

        this.timer = timer;
        // In Hide state this stores the negated height; a later Hide without a Show between still
        // shrinks, as the sign is taken off first.
        this.maxSize = maxSize;
        this.state = state;

        sizeIncPerSecond = maxSize / timer;

        isActive = true;

        if(state == State.Show) {
            sizeDelta = Vector2.zero;
            topTransform.sizeDelta = sizeDelta;
            botTransform.sizeDelta = sizeDelta;
        }
    }



    public static void Hide() {
        instance.Hide_Instance();
    }

    private void Hide_Instance() {
        gameObject.SetActive(false);
    }

    public static void Show(float timer, float maxSize, State state) {
        instance.Show_Instance(timer, maxSize, state);
    }

    /// <summary>
    /// Uses a height of 150; for Hide the value is replaced anyway.
    /// </summary>
    public static void Show(float timer, State state) {
        instance.Show_Instance(timer, 150, state);
    }

    public static bool IsVisible_Static() {
        return instance.IsVisible();
    }

    private bool IsVisible() {
        return gameObject.activeSelf;
    }
}
