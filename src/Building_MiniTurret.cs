/// <summary>
/// A small turret; units prefer it as a target over a farther unit (Unit.TryGetBetterTarget).
/// </summary>
public class Building_MiniTurret : Building {
}
