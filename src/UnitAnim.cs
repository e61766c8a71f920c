/// <summary>
/// One animation of a unit, hero or player: its length at frame rate 1, whether it loops, and the
/// named triggers it fires on the way, each at a fraction of its length.
/// </summary>
public class UnitAnim {

    public UnitAnimType unitAnimType;
    public float duration;
    public bool loop;
    public string[] triggers;
    public float[] triggerTimes;

    public UnitAnim(UnitAnimType unitAnimType, float duration, bool loop, string[] triggers, float[] triggerTimes) {
        this.unitAnimType = unitAnimType;
        this.duration = duration;
        this.loop = loop;
        this.triggers = triggers;
        this.triggerTimes = triggerTimes;
    }

    public override string ToString() {
        return unitAnimType.ToString();
    }

}
