using UnityEngine;

/// <summary>
/// A knight's look (GameState.Skeleton from parts or GameState.SkeletonFullKnight) and its sprite sheets.
/// </summary>
public interface ISkeleton {

    void SetForceHighQualityOvermapSpritesheet(bool set);
    void ReBuildSpriteSheet();
    Texture2D GetSkeletonSpriteSheet();
    Texture2D GetSkeletonSpriteSheetOvermap();
    bool IsWorkshop();
    void TriggerUsageCount();
    string Save();

}
