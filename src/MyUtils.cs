using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Small helpers shared by the game's scripts.
/// </summary>
public static class MyUtils {

    public delegate void DelVoid();

}
