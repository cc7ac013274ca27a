using UnityEngine;

/// <summary>
/// A window (the shop, the daily spin) that falls from where its opener puts it, above the view, to
/// the middle of its parent (the camera), and rises away again on MoveUp, then destroys itself.
/// </summary>
public class DroppingWindow : MonoBehaviour {
	/// <summary>
	/// How far above the top of the view the window goes before it is destroyed; read by
	/// CalculateHideMargin, so set it first.
	/// </summary>
	public float HideYPositionMargin;
	public Vector3 gravity;
	public bool isMovingUp;

	private bool isDropping;
	private float hideYPosition;
	private Vector3 velocity;

	void Start()
	{
		// The shop's opener does not call DropBoard, the daily spin's does before this.
		if (!isDropping && !isMovingUp)
			DropBoard();
	}

	/// <summary>
	/// The local height at which the risen window is out of sight, at the camera's current zoom.
	/// </summary>
	public void CalculateHideMargin()
	{
		hideYPosition = Camera.main.orthographicSize + HideYPositionMargin;
	}

	public void DropBoard()
	{
		velocity = Vector3.zero;
		isDropping = true;
		SoundManager.current.PlayBoardDropSound();
	}

	public void MoveUp()
	{
		isDropping = false;
		velocity = Vector3.zero;
		isMovingUp = true;
		SoundManager.current.PlayBoardMoveUpSound();
	}

	void Update()
	{
		if (isDropping)
		{
			velocity += gravity * Time.deltaTime;
			Vector3 pos = transform.localPosition + velocity * Time.deltaTime;
			if (pos.y <= 0f)
			{
				pos.y = 0f;
				isDropping = false;
				SoundManager.current.PlayBoardLandedSound();
			}
			transform.localPosition = pos;
		}

		if (isMovingUp)
		{
			velocity -= gravity * Time.deltaTime;
			transform.localPosition += velocity * Time.deltaTime;
			if (transform.localPosition.y >= hideYPosition)
			{
				isMovingUp = false;
				Destroy(gameObject);
			}
		}
	}
}
