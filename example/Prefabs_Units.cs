using UnityEngine;

/// <summary>
/// The unit prefabs, the dead body and the projectiles: templates out of the scene that the game
/// instantiates (GameHandler's pf* fields point at them).
/// </summary>
public static class Prefabs_Units {

    public static Transform Enemy_Minion() {
        GameObject unit = UnitBase("Enemy_Minion", true);
        unit.AddComponent<UnitAnimation_Minion>();
        unit.AddComponent<Enemy_Minion>().type = Unit.Type.Minion;
        return unit.transform;
    }

    public static Transform Enemy_Arrow() {
        GameObject unit = UnitBase("Enemy_Arrow", true);
        unit.AddComponent<UnitAnimation_Arrow>();
        unit.AddComponent<Enemy_Arrow>().type = Unit.Type.Arrow;
        return unit.transform;
    }

    public static Transform Friendly_Minion() {
        GameObject unit = UnitBase("Friendly_Minion", false);
        unit.AddComponent<UnitAnimation_FMinion>();
        unit.AddComponent<Friendly_Minion>().type = Unit.Type.FMinion;
        return unit.transform;
    }

    public static Transform Friendly_Arrow() {
        GameObject unit = UnitBase("Friendly_Arrow", false);
        unit.AddComponent<UnitAnimation_FArrow>();
        unit.AddComponent<Friendly_Arrow>().type = Unit.Type.FArrow;
        return unit.transform;
    }

    public static Transform Friendly_Shielder() {
        GameObject unit = UnitBase("Friendly_Shielder", false);
        unit.AddComponent<UnitAnimation_FShielder>();
        unit.AddComponent<Friendly_Shielder>().type = Unit.Type.FShielder;
        return unit.transform;
    }

    public static Transform Enemy_DeadBody() {
        GameObject deadBody = Build.Prefab("Enemy_DeadBody");
        Body(deadBody.transform);
        deadBody.AddComponent<UnitAnimation>();
        deadBody.AddComponent<Enemy_DeadBody>();
        return deadBody.transform;
    }

    public static Transform Object_Arrow() {
        GameObject arrow = Build.Prefab("Object_Arrow");
        arrow.AddComponent<SpriteRenderer>();
        arrow.AddComponent<Object_Arrow>();
        return arrow.transform;
    }

    public static Transform Object_StunRock() {
        GameObject rock = Build.Prefab("Object_StunRock");
        rock.AddComponent<SpriteRenderer>();
        rock.AddComponent<Object_StunRock>().speed = 150f;
        return rock.transform;
    }

    /// <summary>
    /// What every unit has: the walker, the "Body" skeleton and the markers Unit looks up; enemies
    /// also show when they attack and use a skill.
    /// </summary>
    private static GameObject UnitBase(string name, bool enemy) {
        GameObject unit = Build.Prefab(name);
        unit.AddComponent<UnitWalker>();
        Body(unit.transform);
        Build.Obj("VisualUnit_Stopped", unit.transform);
        Marker("Stunned", unit.transform);
        Marker("SquadIcon", unit.transform).SetActive(false);
        if (enemy) {
            Marker("Attacking", unit.transform);
            Marker("SpecialAttack", unit.transform).SetActive(false);
        }
        return unit;
    }

    private static void Body(Transform parent) {
        GameObject body = Build.Obj("Body", parent);
        body.AddComponent<UnitSkeleton>();
        body.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Sprites/Default"));
    }

    private static GameObject Marker(string name, Transform parent) {
        GameObject marker = Build.Obj(name, parent);
        marker.AddComponent<SpriteRenderer>();
        return marker;
    }

}
