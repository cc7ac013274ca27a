/*
 * Adds one static chapter index to the partial LevelFactory class, shared by all its code.
 */
using UnityEngine;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;


public partial class LevelFactory
{
    /// <summary>
    /// Starts at zero until something assigns it.
    /// </summary>
    public static int CurrentChapter;
}
