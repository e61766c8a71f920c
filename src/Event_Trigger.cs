/// <summary>
/// What happened, told to Event_Speaker's listeners.
/// </summary>
public enum Event_Trigger {
    First_Tick,
    Time_Tick_10,
    CapturePointTaken,
    HasIncomingReinforcements,
    Hero_Died,
    UnitDied,
    UnitDied_By,
    UnitDied_ByHero,
    UnitDied_ByPlayer,
    Overmap_HeroSpawned,
    Window_HeroOrders_OrderingHero,
    GameState_GoldChanged,
}
