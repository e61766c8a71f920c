// Stand-in for the blood particle spawner: counts the particles spawned, draws none.
using UnityEngine;

/// <summary>
/// Splashes blood at a position, flying along a direction.
/// </summary>
public static class Blood_Handler {

    public static int bloodSpawned;

    public static void SpawnBlood(Vector3 pos, Vector3 dir) {
        SpawnBlood(1, pos, dir);
    }

    public static void SpawnBlood(int amount, Vector3 pos, Vector3 dir) {
        bloodSpawned += amount;
    }

}
