/*
 * Both counters start at zero and only grow. AddDeadEnemy and AddDeadFriendly each raise one
 * counter and rewrite both labels, the children DeadEnemies and DeadFriendlies. The static methods
 * rely on Awake having set the instance.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The battle's counters of dead enemies and dead friendlies.
/// </summary>
public class Window_Info : MonoBehaviour {

    private static Window_Info instance;

    private int deadEnemies;
    private int deadFriendlies;

    private void Awake() {
        instance = this;
        Refresh();
    }

    public static void AddDeadEnemy() {
        instance.deadEnemies++;
        instance.Refresh();
    }

    public static void AddDeadFriendly() {
        instance.deadFriendlies++;
        instance.Refresh();
    }

    private void Refresh() {
        transform.Find("DeadEnemies").GetComponent<Text>().text = deadEnemies.ToString();
        transform.Find("DeadFriendlies").GetComponent<Text>().text = deadFriendlies.ToString();
    }

}
