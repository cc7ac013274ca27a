using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Elreno.Adrotator;

/// <summary>
/// Greys out the watch-ad button while no video is loaded, checking once a second while the object
/// is active.
/// </summary>
public class OutOfMovesWatchAd : MonoBehaviour 
{
	public Image ButtonImage;
	public Button ViewadButton;
	public Text WatchAdText;
	public Outline WatchAdOutLine;
	public Shadow WatchAdShadow;
	
	// Deactivating stops the check, so it starts again each time the object is shown.
	void OnEnable () 
	{
		StartCoroutine(_CheckAds());
	}
	
	private IEnumerator _CheckAds()
	{
		while (true)
		{
			bool _isVideoReady = false;
			if (MyAdRotator.current != null && MyAdRotator.current.IsVideoLoaded())
			{
				_isVideoReady = true;
			}

			Color _fontColor = WatchAdText.color;
			if (_isVideoReady)
			{
				ViewadButton.enabled = true;
				_fontColor = Color.white;
				_fontColor.a = 1.0f;

				WatchAdOutLine.enabled = true;
				WatchAdShadow.enabled = true;
			}
			else
			{
				ViewadButton.enabled = false;
				_fontColor = Color.black;
				_fontColor.a = 0.3f;

				WatchAdOutLine.enabled = false;
				WatchAdShadow.enabled = false;
			}
			
			WatchAdText.color = _fontColor;
			
			yield return new WaitForSeconds(1.0f);
		}
	}
}
