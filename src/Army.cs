/// <summary>
/// The soldiers that an army holder leads.
/// </summary>
public class Army {

    public enum Type {
        Hero,
        Node,
        Roamer,
        Convoy,
    }

    public IArmyHolder holder;
    public Type type;
    public int soldierAmount;

    public Army(IArmyHolder holder, Type type, int soldierAmount) {
        this.holder = holder;
        this.type = type;
        this.soldierAmount = soldierAmount;
    }

}
