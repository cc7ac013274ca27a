/*
 * Holds the header's move digits and the effect shown when moves are added. Awake publishes this
 * instance through the static current, so the most recently awakened one wins, and raises its
 * particle renderers to the GameHeader layer at order 10.
 */
using UnityEngine;

public class HeaderMoves : MonoBehaviour
{
    public SpriteRenderer[] digits;
    public Sprite[] numbers;
    public int MoveCount;

    public GameObject MoveAddEffect;

    public static HeaderMoves current = null;

    public GameObject[] ParticleEffects;

    private string moveCountRef = string.Empty;

    private void Awake()
    {
        current = this;

        for (int i = 0; i < ParticleEffects.Length; i++)
        {
            ParticleEffects[i].GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "GameHeader";
            ParticleEffects[i].GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder = 10;
        }
    }

    public void ShowAddMoveEffect()
    {
        MoveAddEffect.SetActive(true);
    }

    private int GetMovesLeft()
    {
        return JMUtil.DecryptInt(moveCountRef, 0);
    }
}
