/*
 * Controls one avatar on the level map: it eases toward a target position while rolling a wheel,
 * switches between the player and friend looks, and can pulse a challenge button. MoveAvatar sets
 * the target, Update moves toward it each frame, and the move stops within 0.1 units of the
 * target.
 */
using UnityEngine;
using System.Collections;

public class MapAvatar : MonoBehaviour {

	public int Level = 0;
	public SpriteRenderer PictureRenderer;
	public GameObject Wheel;
	public TextMesh TxtName;
	public TextMesh TxtShadow;
	public GameObject NameShadow;
	public bool IsMoving = false;
    /// <summary>
    /// Target set by MoveAvatar; it is read only while IsMoving is true.
    /// </summary>
    Vector3 destination;
	public string UserId = string.Empty;
	public string FriendName = string.Empty;
    public GameObject ChallengeButton;

	// Update is called once per frame
	void Update () {
        if(IsMoving)
        {
            // Covers a fixed fraction of the remaining gap per frame: at 60 fps about 0.0267, so
            // the motion slows as it nears the target, and it stops without snapping onto it.
            transform.position = Vector3.Lerp(transform.position, destination, Mathf.Clamp(Time.deltaTime + 0.01f, 0f, 1f));
            float distance = Vector3.Distance(transform.position, destination);
            // Wheel spin per frame is 4 degrees per unit still to go, so a gap of 2 gives 8
            // degrees; the negative sign applies while the avatar is moving right.
            if (distance < 0.1f)
                IsMoving = false;
            else if(transform.position.x < destination.x)
                Wheel.transform.Rotate(new Vector3(0, 0, -1 * distance * 4f));
            else
                Wheel.transform.Rotate(new Vector3(0, 0, distance * 4f));
        }
		// Any avatar with a name set also turns its wheel 1 degree per frame, even while it is
		// still.
		if(TxtName.text != string.Empty)
			Wheel.transform.Rotate(new Vector3(0, 0, -1));

	}

    public void MoveAvatar(Vector3 _destination)
    {
        IsMoving = true;
        destination = _destination;
    }

    /// <summary>
    /// The friend look hides the wheel, shows the name and its backing, and shrinks to 0.4; the
    /// other branch does not change scale.
    /// </summary>
    public void SetIsFriend(bool isFriend)
    {
        if (isFriend)
        {
            Wheel.SetActive(false);
            NameShadow.SetActive(true); 
            TxtName.gameObject.SetActive(true);
            TxtShadow.gameObject.SetActive(true);
            transform.localScale = new Vector3(0.4f, 0.4f, 1);
        }
        else
        {
			NameShadow.SetActive(false);
            Wheel.SetActive(true);
            TxtName.gameObject.SetActive(false);
            TxtShadow.gameObject.SetActive(false);
        }
    }

    public void EnableChallenge()
    {
        ChallengeButton.SetActive(true);
        StartCoroutine(PulseChallenge());
        
    }

    /// <summary>
    /// Grows the button by 0.01 per frame for 20 frames and then shrinks it by the same amount, so
    /// each 40-frame cycle returns to the starting scale. The loop runs until the object is
    /// disabled or destroyed. Every EnableChallenge call starts one more loop, and their steps add
    /// together.
    /// </summary>
    IEnumerator PulseChallenge()
    {
        while(true)
        {
            for(int i = 0; i < 20; i++)
            {
                ChallengeButton.transform.localScale += new Vector3(0.01f, 0.01f, 0f);
                yield return null;
            }
            for(int i = 0; i < 20; i++)
            {
                ChallengeButton.transform.localScale -= new Vector3(0.01f, 0.01f, 0f);
                yield return null;
            }
        }
    }

	public void SetName (string name)
	{
		FriendName = name;
		TxtName.text = name;
		TxtShadow.text = name;
		// The backing width follows the rendered text width: text 1.5 units wide gives 1.5 * 20 +
		// 4 = 34.
		float sizeX = TxtName.GetComponent<Renderer>().bounds.size.x;
		NameShadow.transform.localScale = new Vector3(sizeX * 20 + 4, 7, 1);
	}
    
    /// <summary>
    /// The picture always draws one order above the wheel.
    /// </summary>
    public void SetLayerOrder(int order){
        Wheel.GetComponent<Renderer>().sortingOrder = order;
        this.PictureRenderer.sortingOrder = order + 1;
    }
}
