/*
 * Colours a crate: SetColor assigns the colour name as the object's tag and picks the matching
 * sprite.
 */
using UnityEngine;

public class ColorCrate : MonoBehaviour {

    public Sprite[] crateSprites;

    SpriteRenderer spriteRenderer;

	void Awake() {
		spriteRenderer = GetComponent<SpriteRenderer>();
	}

	public void SetColor(string color)
	{
		// The tag is set even for names outside the six handled below, and those names leave the
		// sprite unchanged. crateSprites needs six entries in the order blue, red, green, pink,
		// yellow, white.
		tag = color;

        switch(color)
        {
            case "blue":
                spriteRenderer.sprite = crateSprites[0];
                break;
            case "red":
                spriteRenderer.sprite = crateSprites[1];
                break;
            case "green":
                spriteRenderer.sprite = crateSprites[2];
                break;
            case "pink":
                spriteRenderer.sprite = crateSprites[3];
                break;
            case "yellow":
                spriteRenderer.sprite = crateSprites[4];
                break;
            case "white":
                spriteRenderer.sprite = crateSprites[5];
                break;
        }
	}
}
