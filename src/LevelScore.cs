/*
 * Serializable holder of a level number with its score and stars.
 */
using UnityEngine;

[System.Serializable]
public class LevelScore {
    
    public int Level;
    public int Score;
    public int Stars;
}
