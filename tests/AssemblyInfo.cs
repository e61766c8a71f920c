using System;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

// The game keeps static state everywhere, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

internal static class TestData {
    /// <summary>Each run keeps its PlayerPrefs and saves in a folder of its own.</summary>
    [ModuleInitializer]
    internal static void UseFreshDataFolder() {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N")));
    }
}
