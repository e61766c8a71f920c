using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A hero's data, kept between battles: side, level and experience, name and looks, and the battle
/// stats the level gives (health, button-sequence size, per-combo damage, speed, passive actions).
/// </summary>
public class Hero_Info {

    private static readonly string[] heroNames = new string[] {
        "Aldric", "Bertram", "Cedric", "Dunstan", "Edmund", "Godfrey",
        "Hugo", "Leofric", "Osric", "Percival", "Roland", "Tristan",
    };

    public bool isEnemy;
    public int level;
    public int experience;
    public string name;
    public ISkeleton skeleton;

    public int health;
    public int heroHealthSize;
    public int healthAmountPerCombo;
    public int squadMaxUnitAmount;
    public float invulnAngle;
    public float invulnAngleRandomRange;
    public float invulnAngleRefreshTimer;
    public float respawnTimer;
    public float speed;
    public Damage_Info damageInfo;
    private List<Hero_ActionInfo.Type> passiveActionTypeList;

    public Hero_Info(bool isEnemy, int level) {
        this.isEnemy = isEnemy;
        this.level = level;
        experience = 0;
        name = GetRandomHeroName();
        skeleton = GameState.Skeleton.GetNewSkeleton(isEnemy, true);
        SetupStats();
    }

    /// <summary>
    /// Every stat follows the level: each sequence is worth a quarter of the health, the sequence
    /// grows by one button every two levels and the passive actions come at levels 2, 3 and 4.
    /// </summary>
    private void SetupStats() {
        health = 40 + 8 * level;
        healthAmountPerCombo = health / 4;
        heroHealthSize = Mathf.Min(3 + level / 2, 8);
        squadMaxUnitAmount = 4 + 2 * level;
        invulnAngle = Mathf.Min(60 + 10 * level, 180);
        invulnAngleRandomRange = 40f;
        invulnAngleRefreshTimer = 4f;
        respawnTimer = 20f;
        speed = 45f + level;
        damageInfo = new Damage_Info(10 + 2 * level, 5, 2, 2, 1, 5);
        passiveActionTypeList = new List<Hero_ActionInfo.Type>();
        if (level >= 2) passiveActionTypeList.Add(Hero_ActionInfo.Type.Passive_RiposteWrongButton);
        if (level >= 3) passiveActionTypeList.Add(Hero_ActionInfo.Type.Passive_ArrowDeflect);
        if (level >= 4) passiveActionTypeList.Add(Hero_ActionInfo.Type.Passive_ResetWrongButton);
    }

    public bool IsEnemy() {
        return isEnemy;
    }

    public string GetName() {
        return name;
    }

    public Texture2D GetSkeletonSpriteSheet() {
        return skeleton.GetSkeletonSpriteSheet();
    }

    /// <summary>
    /// The footsteps play faster the faster the hero walks, as the player's do.
    /// </summary>
    public float GetMovementSpeed_FootstepSoundPitch() {
        return speed / 43f;
    }

    private int GetExperienceMax() {
        return 100 + 50 * level;
    }

    public void AddExperience(int amount) {
        experience += amount;
        while (experience >= GetExperienceMax()) {
            experience -= GetExperienceMax();
            level++;
            SetupStats();
        }
    }

    /// <summary>
    /// A new set of this hero's passive actions, one for each kind it knows.
    /// </summary>
    public List<Hero_Action> GetPassiveHeroActionList(Hero hero) {
        List<Hero_Action> heroActionList = new List<Hero_Action>();
        foreach (Hero_ActionInfo.Type type in passiveActionTypeList) {
            switch (type) {
                case Hero_ActionInfo.Type.Passive_ArrowDeflect:
                    heroActionList.Add(new Hero_Action_Passive_ArrowDeflect(hero));
                    break;
                case Hero_ActionInfo.Type.Passive_RiposteWrongButton:
                    heroActionList.Add(new Hero_Action_Passive_RiposteWrongButton(hero));
                    break;
                case Hero_ActionInfo.Type.Passive_ResetWrongButton:
                    heroActionList.Add(new Hero_Action_Passive_ResetWrongButton(hero));
                    break;
            }
        }
        return heroActionList;
    }

    /// <summary>
    /// Starts the hero's next active action on the target.
    /// </summary>
    public Hero_Action SpawnHeroAction(Hero hero, UnitAnimation_Hero unitAnimation, ITargetable target) {
        return new Hero_Action(hero, unitAnimation, target);
    }

    public static string GetRandomHeroName() {
        return heroNames[Random.Range(0, heroNames.Length)];
    }

    /// <summary>
    /// The friendly heroes on the overmap share the player's experience.
    /// </summary>
    public static void AddExperienceToFriendlyHeroes(int amount) {
        foreach (Overmap_Hero overmapHero in Overmap.heroList) {
            if (!overmapHero.heroInfo.IsEnemy()) {
                overmapHero.heroInfo.AddExperience(amount);
            }
        }
    }

}
