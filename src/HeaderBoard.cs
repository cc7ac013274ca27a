/*
 * Keeps the menu header's coin count, idol tally and free-spin timer current. Awake fills them at
 * once; later coin changes are eased in by _RefreshCoins, started on enable or through
 * RefreshCoins. Update runs only while the navigation buttons are shown, refreshing the timer text
 * every 30th frame and spinning the wheel icon while a spin is free.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class HeaderBoard : MonoBehaviour {
	public static HeaderBoard current;
	public GameObject NavigationButtons;
	public Text CoinsCount;
    public Text IdolCount;
	private int displayingCoins;
    public Text SpinTimerText;

    public RectTransform SpinWheelIcon;
    public Button SpinWheelButton;
    public RectTransform SpinWheelButtonRect;

	void Awake() {
		current = this;
		displayingCoins = ShopManager.current.GetCoins();
		CoinsCount.text = displayingCoins.ToString();
        IdolCount.text = ScoreManager.instance().GetIdols() + "/" + LevelFactory.GetTotalPossibleIdols();
        RefreshTimer();
	}

    void OnEnable() {
        RefreshCoins();
    }

    void Update()
    {
        if (NavigationButtons.activeInHierarchy) {
            // The timer text is rebuilt every 30th frame; the icon spin or reset below runs every
            // frame.
            if (Time.frameCount%30== 0)
            {
                RefreshTimer();
            }
            if (SessionManager.current.SpinTimer == 0f)
            {
                // Spins clockwise at 200 degrees per second while free; otherwise the icon and
                // button are held at rest.
                SpinWheelIcon.Rotate(new Vector3(0f, 0f, -200f) * Time.deltaTime);
            }
            else
            {
                SpinWheelButtonRect.localScale = Vector3.one * 1f;
                SpinWheelIcon.localRotation = Quaternion.Euler(Vector3.zero);
            }
        }
    }

    void RefreshTimer()
    {
        if (SessionManager.current.SpinTimer == 0f)
        {
            SpinTimerText.text = "FREE";
            SpinWheelButton.Pulse = true;
        }
        else
        {
            SpinWheelButton.Pulse = false;
            // Formats mm:ss with zero padding, e.g. 125.7 seconds gives 02:05; 6000 seconds or
            // more shows three minute digits.
            int _minutes = Mathf.FloorToInt(SessionManager.current.SpinTimer / 60);
            int _seconds = Mathf.FloorToInt(SessionManager.current.SpinTimer % 60);
            string _text = string.Empty;
            if (_minutes < 10) { _text += "0"; }
            _text += _minutes + ":";
            if (_seconds < 10) { _text += "0"; }
            _text += _seconds;
            SpinTimerText.text = _text;
        }
    }

    public void RefreshCoins() {
        StartCoroutine(_RefreshCoins());
    }

    private IEnumerator _RefreshCoins() {
        int _newCoins = ShopManager.current.GetCoins();
        while(displayingCoins != _newCoins) {
            // Same easing as the in-level score: a twentieth of the gap per frame, rounded up,
            // clamped at the target.
            int difference = Mathf.CeilToInt(Mathf.Abs(_newCoins - displayingCoins) / 20f);
            if (displayingCoins < _newCoins) {
                displayingCoins = Mathf.Clamp(displayingCoins + difference, 0, _newCoins);
            }
            else {
                displayingCoins = Mathf.Clamp(displayingCoins - difference, _newCoins, 10000000);
            }
            CoinsCount.text = displayingCoins.ToString();
            yield return null;
            // The balance is read again, so a refresh still running eases toward the newest one.
            _newCoins = ShopManager.current.GetCoins();
        }
    }

    public void AddIdol() {
        IdolCount.text = ScoreManager.instance().GetIdols() + "/" + LevelFactory.GetTotalPossibleIdols();
        StartCoroutine(_addIdol());
    }

    /// <summary>
    /// Bounces the idol text eight frames up by 0.08 each, then eight back down.
    /// </summary>
    private IEnumerator _addIdol() {
        for (int j = 0; j < 8; j++)
        {
            IdolCount.transform.localScale = IdolCount.transform.localScale + (Vector3.one * 0.08f);
            yield return null;
        }

        for (int j = 0; j < 8; j++)
        {
            IdolCount.transform.localScale = IdolCount.transform.localScale - (Vector3.one * 0.08f);
            yield return null;
        }
        yield return null;
    }
}
