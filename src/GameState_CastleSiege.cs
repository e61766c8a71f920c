using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A castle siege battle: the attackers fight outside, then in the courtyard; the defending heroes
/// move between the castle's parts through side passages. The castle scene sets the positions.
/// </summary>
public static class GameState_CastleSiege {

    public enum State {
        Outside,
        Courtyard,
    }

    public enum Location {
        Outside,
        Courtyard,
        ThroneRoom,
    }

    public static bool active;
    public static State state;
    public static List<Vector3> attackerMoveToList = new List<Vector3>();
    public static Dictionary<Location, List<Vector3>> defenderMoveToLists = new Dictionary<Location, List<Vector3>>();
    public static Dictionary<Location, Vector3> sidePassagePositions = new Dictionary<Location, Vector3>();

    /// <summary>
    /// Attackers start outside; defenders start one part further in than the fighting.
    /// </summary>
    public static Location GetHeroStartingLocation(bool isAttacking) {
        if (isAttacking) return Location.Outside;
        return state == State.Outside ? Location.Courtyard : Location.ThroneRoom;
    }

    public static List<Vector3> GetAttackerMoveToList() {
        return attackerMoveToList;
    }

    public static List<Vector3> GetDefenderMoveToList(Location location) {
        return defenderMoveToLists[location];
    }

    public static Vector3 GetHeroSidePassagePosition(Location location) {
        return sidePassagePositions[location];
    }

    /// <summary>
    /// A hero standing at its part's side passage comes out at the passage of the part where the
    /// fighting is.
    /// </summary>
    public static void TryTeleportHeroThroughSidePassage(ref Location location, Hero hero) {
        Location fightLocation = state == State.Outside ? Location.Outside : Location.Courtyard;
        if (location == fightLocation) return;
        if (Vector3.Distance(hero.GetPosition(), GetHeroSidePassagePosition(location)) < 15f) {
            location = fightLocation;
            hero.TeleportTo(GetHeroSidePassagePosition(fightLocation));
        }
    }

}
