/// <summary>
/// The two sides of the next battle: the player's armies and the enemy's.
/// </summary>
public class MapArmiesFighting {

    public ArmyCombined myArmy;
    public ArmyCombined enemyArmy;

    public MapArmiesFighting(ArmyCombined myArmy, ArmyCombined enemyArmy) {
        this.myArmy = myArmy;
        this.enemyArmy = enemyArmy;
    }

}
