using System.Linq;
using UnityEngine;

/// <summary>
/// What the battle tests share: the game's static state reset, and the scene's own fighters taken off the field.
/// </summary>
internal static class TestScene {

    public static void Reset() {
        PlayerPrefs.DeleteAll();
        GameState.ResetInit();
        GameState_Tutorial.active = false;
        GameState_TutorialVillage.active = false;
        GameHandler.overmapNode = null;
        GameHandler.mapArmiesFighting = null;
    }

    /// <summary>Takes every unit and hero but the kept ones far off the field, where they stay.</summary>
    public static void Isolate(params object[] keep) {
        int i = 0;
        foreach (Unit unit in Unit.GetFullUnitList().ToArray()) {
            if (keep.Contains(unit)) continue;
            unit.SetStopFindTarget(true);
            unit.TeleportTo(new Vector3(3000 + 100 * i++, 3000));
        }
        foreach (Hero hero in Hero.instanceList) {
            if (keep.Contains(hero)) continue;
            hero.TeleportTo(new Vector3(3000 + 100 * i++, 3000));
            hero.Wait(999f);
        }
    }

}
