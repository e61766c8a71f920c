/*
 * Animates a one-shot corpse. Setup must be called before Start; it supplies the level for the
 * skeleton tiles, the body material and the point the body is flung away from. Start picks the
 * launch direction and spin, and Update moves, spins, scales and bleeds the body each frame until
 * its timer runs out.
 */
using UnityEngine;

/// <summary>
/// Corpse flung away from the killer that spins, grows, shrinks and bleeds, then destroys itself
/// after 0.6 s.
/// </summary>
public class Enemy_DeadBody : MonoBehaviour {

    private UnitAnimation_Base unitAnimation;
    private UnitSkeleton unitSkeleton;

    private int level;
    private float eulerSpeed;
    private Vector3 euler;
    private Vector3 moveDir;
    private float moveDirSpeed;
    private Vector3 scale;
    private int scaleState;
    private float timer;
    private float bloodTimer;

    private Vector3 fromPos;
    
    public bool useRandomDir;

    private void Awake() {
        unitAnimation = transform.GetComponent<UnitAnimation_Base>();
        unitSkeleton = transform.Find("Body").GetComponent<UnitSkeleton>();

        eulerSpeed = UnityEngine.Random.Range(6f, 10f);
    }
    public void Setup(int level, Material material, Vector3 fromPos) {
        this.level = level;
        this.fromPos = fromPos;

        transform.Find("Body").GetComponent<MeshRenderer>().material = material;
    }

    void Start() {
        unitSkeleton.Init(new Sprite_Tiles(level));
        unitAnimation.PlayAnimForced(UnitAnimType.Minion_Victory, new Vector3(0, -1));
        
        Vector3 position = transform.position;
        position.z = 0f;
        Vector3 dir = (position - fromPos).normalized;
        if (useRandomDir) {
            dir = MyUtils.GetRandomDir();
        }

        // Each axis is nudged by up to 0.4, so moveDir is not normalized. The spin is negated when
        // the nudged direction's angle exceeds the original's.
        moveDir = dir;
        moveDir.x += UnityEngine.Random.Range(-.4f, +.4f);
        moveDir.y += UnityEngine.Random.Range(-.4f, +.4f);
        if (MyUtils.GetAngleFromVector(dir) < MyUtils.GetAngleFromVector(moveDir)) {
            // clock wise
            eulerSpeed *= -1f;
        }


        moveDirSpeed = 700f;
        
        scale = new Vector3(1, 1, 1);
        scaleState = 0;
        // Growth at 20 per second reaches the cap of 7 after 0.3 s. At 0.4 s shrinking starts at
        // 0.5 per second, so the scale is about 6.9 at 0.6 s.
        FunctionTimer.NewTimer(() => scaleState = 1, .4f);

        timer = .6f;
    }
    void Update() {
        // bloodTimer starts at 0, so blood spawns on the first frame and then at most once per
        // frame.
        bloodTimer -= Time.deltaTime;
        if (bloodTimer <= 0f) {
            Blood_Handler.SpawnBlood(6, transform.position, -moveDir);
            bloodTimer = .01f;
        }

        euler.z += 360f * eulerSpeed * Time.deltaTime;
        eulerSpeed -= eulerSpeed * 4f * Time.deltaTime;

        transform.localEulerAngles = euler;

        transform.position += moveDir * moveDirSpeed * Time.deltaTime;
        // Speed grows by a factor of 1 + 2·dt per frame, roughly e^(2t), so from 700 it is near
        // 2300 after 0.6 s. The spin speed above decays the same way at rate 4.
        moveDirSpeed += moveDirSpeed * 2f * Time.deltaTime;

        switch (scaleState) {
            default:
            case 0:
                scale += new Vector3(1, 1) * 20f * Time.deltaTime;
                if (scale.x > 7f) {
                    scale.x = 7f;
                    scale.y = 7f;
                }
                break;
            case 1:
                scale -= new Vector3(1, 1) * .5f * Time.deltaTime;
                if (scale.x < 1f) {
                    scale.x = 1f;
                    scale.y = 1f;
                }
                break;
        }
        transform.localScale = scale;

        timer -= Time.deltaTime;
        if (timer <= 0f) {
            DestroySelf();
        }
    }

    private void DestroySelf() {
        gameObject.SetActive(false);
        Destroy(gameObject);
    }
}
