/*
 * Builds the unit and projectile templates that the battle scene stores in GameHandler's pf*
 * fields. The six soldier kinds all go through UnitPrefab and differ only by animation component,
 * unit class and the Unit.Type written. The dead body and the two projectiles are built directly.
 * Every object is made under Build.Prefab's inactive holder, so fields set here are already in
 * place on each copy when its components start.
 */
using UnityEngine;

/// <summary>
/// The unit prefabs, the dead body and the projectiles: templates out of the scene that the game
/// instantiates (GameHandler's pf* fields point at them).
/// </summary>
public static class Prefabs_Units {

    public static Transform Enemy_Minion() {
        return UnitPrefab<UnitAnimation_Minion, Enemy_Minion>("Enemy_Minion", Unit.Type.Minion);
    }

    public static Transform Enemy_Arrow() {
        return UnitPrefab<UnitAnimation_Arrow, Enemy_Arrow>("Enemy_Arrow", Unit.Type.Arrow);
    }

    public static Transform Enemy_Shielder() {
        // The shielder uses the plain UnitAnimation rather than a kind-specific one.
        return UnitPrefab<UnitAnimation, Enemy_Shielder>("Enemy_Shielder", Unit.Type.Shielder);
    }

    public static Transform Friendly_Minion() {
        return UnitPrefab<UnitAnimation_FMinion, Friendly_Minion>("Friendly_Minion", Unit.Type.FMinion);
    }

    public static Transform Friendly_Arrow() {
        return UnitPrefab<UnitAnimation_FArrow, Friendly_Arrow>("Friendly_Arrow", Unit.Type.FArrow);
    }

    public static Transform Friendly_Shielder() {
        return UnitPrefab<UnitAnimation_FShielder, Friendly_Shielder>("Friendly_Shielder", Unit.Type.FShielder);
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
        // Set on the template, so every instantiated rock starts with a speed of 150.
        rock.AddComponent<Object_StunRock>().speed = 150f;
        return rock.transform;
    }

    /// <summary>
    /// What every unit has: the walker, the "Body" skeleton, the markers Unit looks up, its kind's
    /// animation and class; enemies also show when they attack and use a skill.
    /// </summary>
    private static Transform UnitPrefab<TAnimation, TUnit>(string name, Unit.Type type) where TAnimation : UnitAnimation_Base where TUnit : Unit {
        GameObject unit = Build.Prefab(name);
        unit.AddComponent<UnitWalker>();
        Body(unit.transform);
        Build.Obj("VisualUnit_Stopped", unit.transform);
        Marker("Stunned", unit.transform);
        // The squad icon starts hidden on every copy.
        Marker("SquadIcon", unit.transform).SetActive(false);
        // Only enemy kinds, as Unit.IsEnemy decides from the type passed in, get the attack marker
        // and the hidden skill marker.
        if (Unit.IsEnemy(type)) {
            Marker("Attacking", unit.transform);
            Marker("SpecialAttack", unit.transform).SetActive(false);
        }
        unit.AddComponent<TAnimation>();
        // type is written after AddComponent; the template gets no messages, so copies carry the
        // value before their own Awake runs.
        unit.AddComponent<TUnit>().type = type;
        return unit.transform;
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
