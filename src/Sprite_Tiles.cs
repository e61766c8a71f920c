// Stand-in for the sprite sheet tiles a skeleton draws a unit from (their colours depend on the unit's level); keeps the level, holds no art.
/// <summary>
/// The tiles of a unit's sprite sheet, chosen by its level.
/// </summary>
public class Sprite_Tiles {

    public int level;

    public Sprite_Tiles() {
    }

    public Sprite_Tiles(int level) {
        this.level = level;
    }

}
