/// <summary>
/// Every sound effect the game plays.
/// </summary>
public enum Sound {
    Minion_Dead,
    Minion_Sword,
    Footstep_Minion,
    Footsteps_Hero,
    Arrow_Fire,
    Sword_Hit,
    Sword_Kill,
    Sword_Wrong,
    Sword_Draw,
    Countered,
    Dash,
    Player_Hit,
    Combo_Healing,
    Combo_Earthshatter,
}
