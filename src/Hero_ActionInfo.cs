/// <summary>
/// What kind of action a hero runs; the kind picks the action's icon (SpriteHolder.GetSprite).
/// </summary>
public class Hero_ActionInfo {

    public enum Type {
        Slash,
        Passive_ArrowDeflect,
        Passive_RiposteWrongButton,
        Passive_ResetWrongButton,
    }

    public Type type;

    public Hero_ActionInfo(Type type) {
        this.type = type;
    }

}
