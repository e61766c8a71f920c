// Stand-in for the dirt particle spawner under walking feet: counts the puffs spawned, draws none.
using UnityEngine;

/// <summary>
/// Kicks up dirt behind a walker, at most every 0.1 s however often it is called.
/// </summary>
public static class Dirt_Handler {

    public static int dirtSpawned;
    private static float nextSpawnTime;

    public static void SpawnInterval(Vector3 pos, Vector3 dir) {
        if (Time.time >= nextSpawnTime) {
            nextSpawnTime = Time.time + .1f;
            dirtSpawned++;
        }
    }

}
