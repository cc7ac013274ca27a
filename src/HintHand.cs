using UnityEngine;

public class HintHand : MonoBehaviour {
    public GameObject HandSprite;
    public static HintHand current = null;

    private Transform MyTransform;

    private Animator anim;

    /// <summary>
    /// Called when the script is loading.
    /// </summary>
    private void Awake()
    {
        // Last one awakened becomes the shared instance.
        current = this;
        MyTransform = transform;

        anim = GetComponent<Animator>();
    }

    /// <summary>
    /// This method shows palm which taps on a jewel mimicing
    /// the action that user must make on the jewel to make a move.
    /// </summary>
    /// <param name="localtion"></param>
    public void ShowTap(Vector2 localtion)
    {
        anim.SetTrigger("tap");

        MyTransform.position = localtion;
        HandSprite.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 218));
        HandSprite.transform.localScale = new Vector3(1, 1, 1);
    }

    /// <summary>
    /// In HintTimer is reached to 0 and playe does not make a move for N seconds,
    /// this method is called from GameManager to show a hint to user. Method calculates
    /// directon of drag ivan shows it is a hand.
    /// </summary>
    /// <param name="hint"></param>
    public void ShowHint(Match hint)
    {
        anim.SetTrigger("move");

        // Points from jewels[0] toward jewels[1]; x is tested before y, and the offsets and flips
        // fit the hand art to each direction.
        if (hint.length >= 2)
        {
            if (hint.jewels[0] && hint.jewels[1])
            {
                if (hint.jewels[0].MyTransform.position.x < hint.jewels[1].MyTransform.position.x)
                {
                    MyTransform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
                    MyTransform.localScale = new Vector3(1, 1, 1);
                    MyTransform.position = hint.jewels[0].MyTransform.position + new Vector3(0.6f, -0.35f, 0);
                    HandSprite.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 227));
                    HandSprite.transform.localScale = new Vector3(1, 1, 1);
                }
                else if (hint.jewels[0].MyTransform.position.x > hint.jewels[1].MyTransform.position.x)
                {
                    MyTransform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
                    MyTransform.localScale = new Vector3(-1, 1, 1);
                    MyTransform.position = hint.jewels[0].MyTransform.position + new Vector3(0.65f, -0.35f, 0);
                    HandSprite.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 318));
                    HandSprite.transform.localScale = new Vector3(1, -1, 1);
                }
                else if (hint.jewels[0].MyTransform.position.y > hint.jewels[1].MyTransform.position.y)
                {
                    MyTransform.rotation = Quaternion.Euler(new Vector3(0, 0, 90));
                    MyTransform.localScale = new Vector3(-1, 1, 1);
                    MyTransform.position = hint.jewels[0].MyTransform.position + new Vector3(0.6f, -0.45f, 0);
                    HandSprite.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 228));
                    HandSprite.transform.localScale = new Vector3(-1, 1, 1);
                }
                else if (hint.jewels[0].MyTransform.position.y < hint.jewels[1].MyTransform.position.y)
                {
                    MyTransform.rotation = Quaternion.Euler(new Vector3(0, 0, 270));
                    MyTransform.localScale = new Vector3(-1, 1, 1);
                    MyTransform.position = hint.jewels[0].MyTransform.position + new Vector3(0.55f, -0.35f, 0);
                    HandSprite.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 47));
                    HandSprite.transform.localScale = new Vector3(-1, 1, 1);
                }
            }
        }

        // Hides the hand one second later by calling the private Destroy below by name. This hides
        // the object and does not destroy it.
        Invoke("Destroy", 1);
    }

    private void Destroy()
    {
        gameObject.SetActive(false);
    }
    
}
