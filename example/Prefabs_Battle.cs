/*
 * Builds the battle's templates. Each public method starts from Build.Prefab, so the object sits
 * under an inactive holder and none of its components run. It then adds named children and
 * components and returns the transform for the scene builder to keep. Body adds a "Body" child
 * with a UnitSkeleton and a mesh renderer, and Sprite adds a child with a SpriteRenderer. Hero,
 * Player and RemotePlayer each start from Body, and RemotePlayer is also handed the ghost template
 * that PlayerGhost builds.
 */
using UnityEngine;

/// <summary>
/// The battle's hero, player and remote player prefabs, and the combo effects SpriteHolder holds:
/// templates out of the scene that the game instantiates.
/// </summary>
public static class Prefabs_Battle {

    public static Transform Hero() {
        GameObject hero = global::Build.Prefab("Hero");
        hero.AddComponent<UnitWalker>();
        Body(hero.transform);
        global::Build.Obj("VisualUnit_Stopped", hero.transform);
        // Two angle children, each with its own mesh maker and a renderer on a new Sprites/Default
        // material.
        foreach (string angle in new string[] { "InvulnerableAngle", "AttackAngle" }) {
            GameObject angleObject = global::Build.Obj(angle, hero.transform);
            angleObject.AddComponent<AngleMeshMaker>();
            angleObject.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Sprites/Default"));
        }
        Sprite("Attacking", hero.transform);
        Sprite("Stunned", hero.transform);
        Sprite("ActiveSkill", hero.transform);
        GameObject hpBar = global::Build.Obj("HPBar", hero.transform);
        // The bar's sprite sits at HPBar/HPBarIn/HPBar, with the same name as the outer object two
        // levels up.
        Sprite("HPBar", global::Build.Obj("HPBarIn", hpBar.transform).transform);
        Sprite("Minimap", hero.transform);
        global::Build.Obj("HeroName", hero.transform).AddComponent<TextMesh>();
        hero.AddComponent<UnitAnimation_Hero>();
        hero.AddComponent<global::Hero>();
        return hero.transform;
    }

    public static Transform Player() {
        GameObject player = global::Build.Prefab("Player");
        Body(player.transform);
        Sprite("Stunned", player.transform);
        player.AddComponent<UnitAnimation>();
        player.AddComponent<global::Player>();
        return player.transform;
    }

    public static Transform RemotePlayer() {
        GameObject remotePlayer = global::Build.Prefab("RemotePlayer");
        Body(remotePlayer.transform);
        GameObject swordSlash = global::Build.Obj("SwordSlash", remotePlayer.transform);
        // The "SwordSlash" child holds six animated sprites, one of them also named SwordSlash, at
        // the path SwordSlash/SwordSlash.
        foreach (string slash in new string[] { "SwordSlash", "Whirlwind", "Spike", "Drain", "BigSlash", "Counter" }) {
            Sprite(slash, swordSlash.transform).AddComponent<SpriteAnimator>();
        }
        global::Build.Obj("DashCount", remotePlayer.transform).AddComponent<TextMesh>();
        global::Build.Obj("DashCounter", remotePlayer.transform);
        global::Build.Obj("SpecialsCounter", remotePlayer.transform);
        Sprite("Stunned", remotePlayer.transform);
        global::Build.Obj("Message", remotePlayer.transform).AddComponent<TextMesh>();
        // The health bar's sprite ends up at HealthBar/Bar/Bar.
        Sprite("Bar", global::Build.Obj("Bar", global::Build.Obj("HealthBar", remotePlayer.transform).transform).transform);
        remotePlayer.AddComponent<UnitAnimation>();
        global::RemotePlayer component = remotePlayer.AddComponent<global::RemotePlayer>();
        // Each call builds a fresh ghost template, so every RemotePlayer template has its own.
        component.pfPlayerGhost = PlayerGhost();
        return remotePlayer.transform;
    }

    /// <summary>
    /// What a dash leaves where it started: the dash streak and a copy of the player.
    /// </summary>
    private static Transform PlayerGhost() {
        GameObject ghost = global::Build.Prefab("PlayerGhost");
        // The dash streak is an animated sprite at Dash/Sprite; the "Player" child has only a
        // renderer and no skeleton.
        Sprite("Sprite", global::Build.Obj("Dash", ghost.transform).transform).AddComponent<SpriteAnimator>();
        global::Build.Obj("Player", ghost.transform).AddComponent<MeshRenderer>().material = new Material(Shader.Find("Sprites/Default"));
        return ghost.transform;
    }

    public static Transform Combo_Shield() {
        GameObject shield = global::Build.Prefab("Combo_Shield");
        Sprite("Sprite", shield.transform);
        return shield.transform;
    }

    /// <summary>
    /// The circle and fire effects carry their own components, while Earthshatter and the shield
    /// are plain sprites.
    /// </summary>
    public static Transform Effect_BoostMinionsCircle() {
        GameObject circle = global::Build.Prefab("Effect_BoostMinionsCircle");
        circle.AddComponent<SpriteRenderer>();
        circle.AddComponent<Effect_BoostMinionsCircle>();
        return circle.transform;
    }

    public static Transform Effect_BoostMinionsFire() {
        GameObject fire = global::Build.Prefab("Effect_BoostMinionsFire");
        fire.AddComponent<SpriteRenderer>();
        fire.AddComponent<Effect_BoostMinionsFire>();
        return fire.transform;
    }

    public static Transform Effect_Earthshatter() {
        GameObject earthshatter = global::Build.Prefab("Effect_Earthshatter");
        earthshatter.AddComponent<SpriteRenderer>();
        return earthshatter.transform;
    }

    private static void Body(Transform parent) {
        GameObject body = global::Build.Obj("Body", parent);
        body.AddComponent<UnitSkeleton>();
        // Each body gets a new material, so templates do not share one material object.
        body.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Sprites/Default"));
    }

    private static GameObject Sprite(string name, Transform parent) {
        GameObject gameObject = global::Build.Obj(name, parent);
        gameObject.AddComponent<SpriteRenderer>();
        return gameObject;
    }

}
