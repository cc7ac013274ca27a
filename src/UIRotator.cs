using UnityEngine;

/// <summary>
/// Adds Rotation in degrees every frame, so the speed depends on frame rate.
/// </summary>
public class UIRotator : MonoBehaviour 
{
	private RectTransform _rect;
	public Vector3 Rotation;

	// Use this for initialization
	void Awake()
	{
		_rect = GetComponent<RectTransform>();
	}

	// Update is called once per frame
	void Update ()
	{
		_rect.localRotation = Quaternion.Euler (_rect.localRotation.eulerAngles + Rotation);
	}
}
