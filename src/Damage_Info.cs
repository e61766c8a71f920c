/// <summary>
/// The damage an attacker deals, by the kind of the one it hits.
/// </summary>
public class Damage_Info {

    public int player;
    public int hero;
    public int minion;
    public int arrow;
    public int shielder;
    public int building;

    /// <summary>The first amount is the one an enemy unit's table sets high: its hits on the player.</summary>
    public Damage_Info(int player, int hero, int minion, int arrow, int shielder, int building) {
        this.player = player;
        this.hero = hero;
        this.minion = minion;
        this.arrow = arrow;
        this.shielder = shielder;
        this.building = building;
    }

}
