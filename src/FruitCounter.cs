/*
 * Shows a one-digit fruit count with digit sprites and copies it into the current level's
 * BananaLeft. Each drop lowers the count by one and plays an effect.
 */
using UnityEngine;

public class FruitCounter : MonoBehaviour {
    public int Count;
    public Sprite[] digits;
    public SpriteRenderer spriteRenderer;
    public GameObject DropEffect;

    public GameObject[] ParticleEffects;

    private void Awake()
    {
        for (int i = 0; i < ParticleEffects.Length; i++)
        {
            ParticleEffects[i].GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "GameHeader";
            ParticleEffects[i].GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder = 10;
        }
    }

    public void SetCount(int _count)
    {
        // Clamping to 0..9 keeps the index valid for digits, which must hold ten sprites; a value
        // of 12 shows 9.
        Count = Mathf.Clamp(_count, 0, 9);
        spriteRenderer.sprite = digits[Count];
        GameManager.current.getLevel().BananaLeft = Count;
    }

    public void OnDrop()
    {
        if (Count > 0)
        {
            SetCount(Count - 1);
            DropEffect.SetActive(true);
        }
    }
}
