using UnityEngine;

public class HeaderTimer : MonoBehaviour
{
    public SpriteRenderer minuteSprite;
    public SpriteRenderer secondsSprite1;
    public SpriteRenderer secondsSprite2;

    public Sprite[] numbers;

    public static HeaderTimer current = null;

    private float countDown;

    private void Awake()
    {
        current = this;
    }

    public void SetTime(float newTime)
    {
        // Negative inputs become 0.
        countDown = Mathf.Clamp(newTime, 0, 100000);
    }

    public void AddTime(float seconds)
    {
        // Not clamped, so the total can go past the SetTime cap.
        countDown += seconds;
    }

    public int GetSecondsLeft()
    {
        return Mathf.FloorToInt(countDown);
    }

    /// <summary>
    /// Called on every frame.
    /// If game play state is active, count-down decreases every second.
    /// If count-down reaches to 0, game lost process is called.
    /// </summary>
    private void Update()
    {
        // Once the count is 0 it stays 0 and the check still passes, so OnTimeUp is called on
        // every frame in Play mode until the mode changes.
        if (GameManager.current.GameMode == GameManager.GameModes.Play && countDown >= 0)
        {
            countDown -= Time.deltaTime;

            if (countDown <= 0)
            {
                countDown = 0;
            }

            // Only levels with a TimeLimit greater than 0 end on the clock; other levels just show
            // 0:00.
            if (GameManager.current.getLevel().TimeLimit > 0 && countDown == 0)
            {
                GameManager.current.OnTimeUp();
            }
        }
        ShowTime(countDown);
    }

    /// <summary>
    /// This method shows time in seconds on little count-down screen. Changes symbols/fonts.
    /// It splits seconds to create 3 different digits. First is to show minutes, other 2 digits is to show seconds made up to 2 nd minute.
    /// For instance: for 60 sec it shows 1:00 meaning minute:seconds . For 80 seconds it splits 20 seconds (80%60 = 20) and shows 1:20
    /// </summary>
    /// <param name="time"></param>
    public void ShowTime(float time)
    {
        if (time < 0)
        {
            time = 0;
        }

        // 599 seconds is the most one minute digit can show, 9:59. For 125.7 seconds: minutes 2,
        // seconds 5, shown as 2:05.
        time = Mathf.Clamp(time, 0, 599);

        int minutes = Mathf.FloorToInt(time / 60);
        int seconds = Mathf.FloorToInt(time - minutes * 60);

        minuteSprite.sprite = numbers[minutes];

        secondsSprite1.sprite = numbers[Mathf.FloorToInt(seconds / 10)];

        secondsSprite2.sprite = numbers[Mathf.FloorToInt(seconds % 10)];
    }
}
