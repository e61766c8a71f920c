namespace myNameSpace {

    /// <summary>
    /// Every animation a unit, hero or player can play; the unit kinds map the generic ones to their own.
    /// </summary>
    public enum UnitAnimType {
        Idle,
        Walk,
        Attack,
        Victory,
        Sword,
        Counter,
        Arrow_Idle,
        Arrow_Walk,
        Arrow_Attack,
        Arrow_Victory,
        Minion_Attack,
        Minion_Victory,
        Minion_Skill_StunRock,
        Shielder_Idle,
        Shielder_Walk,
        Shielder_Attack,
        Shielder_Victory,
        Hero_Idle,
        Hero_Walk,
        Hero_Sword,
        Hero_Intro,
        ComboSpike,
        ComboShield,
        ComboEarthshatter,
        ComboWhirlwind,
        ComboHeal,
        ComboRefresh,
        ComboSuperSelf,
        ComboBolt,
        ComboBoostMinions,
        ComboFlurry,
        ComboSuperSlashStart,
        ComboSuperSlashSlide,
        ComboSuperSlashEnd,
    }

}
