using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The info of the overmap node under the cursor: what it is, who holds it and its soldiers.
/// Select attacks an enemy node or recruits a held village's soldiers, next (K_Menu_Next) opens a held
/// castle's recruit tab, back closes.
/// </summary>
public class Window_NodeInfo : MonoBehaviour {

    private static Window_NodeInfo instance;

    private Text infoText;
    private OvermapNode overmapNode;
    private int shownFrame;

    private void Awake() {
        instance = this;

        infoText = transform.Find("Text").GetComponent<Text>();

        Hide_Instance();
    }

    private void Update() {
        // The select that opened the window does not attack at once.
        if (!OvermapControls.isEnabled || Time.frameCount == shownFrame) return;
        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Back)) {
            Hide_Instance();
        } else if (Input.GetKeyDown(Options.K_Menu_Next) && overmapNode.type == OvermapNode.Type.Castle && !overmapNode.IsEnemy()) {
            Hide_Instance();
            Window_RecruitHero.Show(overmapNode);
        } else if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Select) && overmapNode.IsEnemy()) {
            Attack();
        } else if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Select) && overmapNode.type == OvermapNode.Type.Village) {
            Recruit();
        }
    }

    private void Attack() {
        Hide_Instance();
        Attack(overmapNode);
    }

    /// <summary>
    /// Early in the story only a village may be attacked; otherwise the battle scene loads with the
    /// player's army against the node's, and the knights standing at the node join their side.
    /// Gives whether the battle starts.
    /// </summary>
    public static bool Attack(OvermapNode overmapNode) {
        if (GameState.ShouldForceAttackVillage() && overmapNode.type != OvermapNode.Type.Village) {
            GameState.PlayerTriedToAttackNonVillage();
            return false;
        }
        List<Army> myArmyList = new List<Army> { GameState.playerInfo.GetArmy() };
        List<Army> enemyArmyList = new List<Army> { overmapNode.GetArmy() };
        foreach (Overmap_Hero hero in Overmap.heroList) {
            if (Vector3.Distance(hero.GetPosition(), overmapNode.position) < OvermapControls.selectDistance) (hero.IsEnemy() ? enemyArmyList : myArmyList).Add(hero.GetArmy());
        }
        GameHandler.overmapNode = overmapNode;
        GameHandler.mapArmiesFighting = new MapArmiesFighting(new ArmyCombined(myArmyList), new ArmyCombined(enemyArmyList));
        Loader.Load("GameScene");
        return true;
    }

    /// <summary>
    /// The village's soldiers join the player's army, as many as his max army leaves room for.
    /// </summary>
    private void Recruit() {
        int amount = Mathf.Min(overmapNode.GetArmy().soldierAmount, GameState.playerInfo.GetAmountOfSoldiersPlayerCanRecruit());
        overmapNode.GetArmy().soldierAmount -= amount;
        GameState.playerInfo.GetArmy().soldierAmount += amount;
        Show_Instance(overmapNode);
    }

    private void Show_Instance(OvermapNode overmapNode) {
        gameObject.SetActive(true);
        this.overmapNode = overmapNode;
        shownFrame = Time.frameCount;
        infoText.text = overmapNode.type + "\n" + (overmapNode.IsEnemy() ? "Enemy" : "Ours") + "\n" + overmapNode.GetArmy().soldierAmount;
    }

    private void Hide_Instance() {
        gameObject.SetActive(false);
    }

    public static void Show(OvermapNode overmapNode) {
        instance.Show_Instance(overmapNode);
    }

    public static bool IsVisible_Static() {
        return instance.gameObject.activeSelf;
    }

    public static OvermapNode GetOvermapNode() {
        return instance.overmapNode;
    }

}
