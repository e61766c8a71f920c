using System.Collections.Generic;

/// <summary>
/// The armies that fight together on one side of a battle.
/// </summary>
public class ArmyCombined {

    public List<Army> armyList;

    public ArmyCombined(List<Army> armyList) {
        this.armyList = armyList;
    }

    public int GetSoldierAmount() {
        int soldierAmount = 0;
        foreach (Army army in armyList) soldierAmount += army.soldierAmount;
        return soldierAmount;
    }

}
