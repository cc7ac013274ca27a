/*
 * Persistent singleton, created on first access, that animates UI RectTransforms with coroutines:
 * boards sliding in and out, header panels, the gate pair and single rects moving to a target.
 * Each animation keeps a per-frame step that grows by gravity times elapsed time and clamps the
 * position at its bound. The bouncing ones set the step negative on contact so the rect springs
 * back, for a fixed number of bounces. Most animations set the shared IsMoving flag at the start
 * and clear it at the end, so when animations overlap, the first to finish clears it. Slide*,
 * ShowNoMoreMoves and the gate coroutines must be run with the caller's StartCoroutine; the
 * Move*Rect wrappers start theirs on this object.
 */
using UnityEngine;
using System.Collections;

public class WindowManager : MonoBehaviour 
{
    private static WindowManager _current = null;
    public static WindowManager current 
    { 
        get
        {
            // Creates a GameObject on first access, so a scene needs no prebuilt instance; the
            // object persists across scene loads.
            if (_current == null)
            {
                GameObject go = new GameObject();
                go.name = "Window Manager";
                _current = go.AddComponent<WindowManager>();
                DontDestroyOnLoad(go);
            }

            return _current;
        }
    }

    public bool IsMoving = false;
    private GameObject DustPrefab;

    public IEnumerator SlideIn(RectTransform _header, RectTransform _body)
    {
        IsMoving = true;
        _body.gameObject.SetActive(true);

        // Velocities are units moved per frame; gravity adds 50 per real second, so at 60 fps
        // about 0.83 per frame.
        float gravity = 50f;
        float headervelocity = 50f;
        float levelVelocity = 50f;
        float headerBounce = 1f;
        float levelBounce = 2f;
        // realtimeSinceStartup ignores Time.timeScale, so these slides run while the game is
        // paused.
        float lastTime = Time.realtimeSinceStartup;

        if (_header == null)
            headerBounce = 0;

        SoundManager.current.PlayBoardMoveSound();
        // Runs until the body sits at y 0 and both bounce counts are spent; the body bounces
        // twice, and the header once, or not at all when it is null.
        while (_body.anchoredPosition.y < 0 || headerBounce > 0 || levelBounce > 0)
        {
            headervelocity += gravity * (Time.realtimeSinceStartup - lastTime);
            levelVelocity += gravity * (Time.realtimeSinceStartup - lastTime);
            lastTime = Time.realtimeSinceStartup;

            Vector2 _pos = _body.anchoredPosition;
            _pos.y = Mathf.Clamp(_pos.y + levelVelocity, -2000, 0);
            _body.anchoredPosition = _pos;

            if (_body.anchoredPosition.y == 0 && levelBounce > 0)
            {
                levelBounce -= 1;
                // The body reverses at 10 units per frame; at 60 fps gravity turns it back after
                // about 12 frames.
                levelVelocity = -10;
            }

            if (_header != null)
            {
                _pos = _header.anchoredPosition;
                // The header drops from above and stops at y -240.
                _pos.y = Mathf.Clamp(_pos.y - headervelocity, -240f, 2000);
                _header.anchoredPosition = _pos;

                if (_header.anchoredPosition.y == -240f && headerBounce > 0)
                {
                    // headerBounce is 1 only on first contact, so the landed sound plays once.
                    if (headerBounce == 1)
                    {
                        SoundManager.current.PlayBoardLandedSound();
                    }
                    headerBounce -= 1;
                    headervelocity = -10;
                }
            }
            yield return null;
        }
        IsMoving = false;
        yield return null;
    }

    public IEnumerator SlideOut(RectTransform _header, RectTransform _body)
    {
        IsMoving = true;
        _body.gameObject.SetActive(true);

        float gravity = 50f;
        float velocity = 50f;
        float lastTime = Time.realtimeSinceStartup;

        SoundManager.current.PlayBoardMoveSound();

        // Ends when the body reaches -2000; the header moves up by the same step, but its position
        // is not waited for.
        while (_body.anchoredPosition.y > -2000)
        {
            velocity += gravity * (Time.realtimeSinceStartup - lastTime);
            lastTime = Time.realtimeSinceStartup;

            Vector2 _pos = _body.anchoredPosition;
            _pos.y = Mathf.Clamp(_pos.y - velocity, -2000, 1000);
            _body.anchoredPosition = _pos;

            if (_header != null)
            {
                _pos = _header.anchoredPosition;
                _pos.y = Mathf.Clamp(_pos.y + velocity, -1000, 2000);
                _header.anchoredPosition = _pos;
            }

            yield return null;
        }
            
        IsMoving = false;
        yield return null;
    }

    public IEnumerator SlideUp(RectTransform _header)
    {
        IsMoving = true;
        _header.gameObject.SetActive(true);

        float gravity = 30f;
        float velocity = 10f;
        float lastTime = Time.realtimeSinceStartup;
        
        // When starting below 0, the first frame clamps the header to 0 before it climbs to 1000.
        while (_header.anchoredPosition.y < 1000f)
        {
            velocity += gravity * (Time.realtimeSinceStartup - lastTime);
            lastTime = Time.realtimeSinceStartup;

            Vector2 _pos = _header.anchoredPosition;
            _pos.y = Mathf.Clamp(_pos.y + velocity, 0, 2000f);
            _header.anchoredPosition = _pos;
            yield return null;
        }

        IsMoving = false;
        yield return null;
    }

    public IEnumerator SlideDown(RectTransform _header)
    {
        IsMoving = true;
        _header.gameObject.SetActive(true);
        
        float gravity = 50f;
        float velocity = 30f;
        float bounce = 2.0f;
        float lastTime = Time.realtimeSinceStartup;

        while (_header.anchoredPosition.y > 0 || bounce > 0)
        {
            velocity += gravity * (Time.realtimeSinceStartup - lastTime);
            lastTime = Time.realtimeSinceStartup;

            Vector2 _pos = _header.anchoredPosition;
            _pos.y = Mathf.Clamp(_pos.y - velocity, 0, 2000);
            _header.anchoredPosition = _pos;

            if (_header.anchoredPosition.y == 0)
            {
                // bounce is 2 only on first contact, so the landed sound plays once across both
                // bounces.
                if (bounce == 2)
                {
                    SoundManager.current.PlayBoardLandedSound();
                }

                if (bounce > 0)
                {
                    bounce -= 1;
                    velocity = -10;
                }
            }
            yield return null;
        }

        IsMoving = false;
        yield return null;
    }

    public IEnumerator ShowNoMoreMoves(RectTransform _window)
    {
        // The original position is saved first and restored after the window drops off to -1500,
        // so the next call starts from the same place.
        Vector2 _pos = _window.anchoredPosition;
        _window.gameObject.SetActive(true);
        yield return StartCoroutine(_MoveDownRect(_window, 0));

        // Polls twice a second, holding the window while the level has no hint and the mode is
        // Play or Spawn.
        while (GameManager.current.getLevel().GetHint().length == 0 &&
               (GameManager.current.GameMode == GameManager.GameModes.Play ||
               GameManager.current.GameMode == GameManager.GameModes.Spawn))
        {
            yield return new WaitForSeconds(0.5f);
        }

        yield return new WaitForSeconds(0.5f);
        yield return StartCoroutine(_MoveDownRect(_window, -1500));

        _window.anchoredPosition = _pos;
        _window.gameObject.SetActive(false);
    }

    public IEnumerator OpenGates(RectTransform LeftGate, RectTransform RightGate)
    {
        IsMoving = true;
        float gravity = 30f;
        float velocity = 0f;

        // Uses scaled Time.deltaTime, unlike the slides, and has no bounce; it expects the gates
        // to start near the closed positions MainMenu sets.
        while (LeftGate.anchoredPosition.x < -2000f || RightGate.anchoredPosition.x < 2000f)
        {
            velocity += gravity * Time.deltaTime;
            Vector2 _leftPos = LeftGate.anchoredPosition;
            Vector2 _rightPos = RightGate.anchoredPosition;
            _leftPos.x = Mathf.Clamp(_leftPos.x - velocity, -2000f, 20f);
            _rightPos.x = Mathf.Clamp(_rightPos.x + velocity, -20f, 2000f);
            LeftGate.anchoredPosition = _leftPos;
            RightGate.anchoredPosition = _rightPos;
            yield return null;
        }
        IsMoving = false;
        yield return null;
    }

    public IEnumerator CloseGates(RectTransform LeftGate, RectTransform RightGate)
    {
        IsMoving = true;
        float gravity = 30f;
        float velocity = 0f;

        int bounces = 0;

        // Ends only when both gates are closed and two bounces are done.
        while (LeftGate.anchoredPosition.x < 20f || RightGate.anchoredPosition.x > -20f || bounces < 2)
        {
            velocity += gravity * Time.deltaTime;
            Vector2 _leftPos = LeftGate.anchoredPosition;
            Vector2 _rightPos = RightGate.anchoredPosition;
            _leftPos.x = Mathf.Clamp(_leftPos.x + velocity, -800f, 20f);
            _rightPos.x = Mathf.Clamp(_rightPos.x - velocity, -20f, 800f);

            // Only the left gate triggers bounces; the right one moves by the same velocity,
            // mirrored. First contact sets velocity -6, the second -4, and the third ends the
            // loop; the close sound plays on each frame the left gate touches 20.
            if (_leftPos.x == 20f)
            {
                if (bounces < 2)
                {
                    velocity = -(3-bounces) * 2;
                    bounces += 1;
                }
                SoundManager.current.PlayGateCloseSound();
            }

            LeftGate.anchoredPosition = _leftPos;
            RightGate.anchoredPosition = _rightPos;
            yield return null;
        }

        yield return new WaitForSeconds(0.4f);

        IsMoving = false;
        yield return null;
    }

    public void MoveUpRect(RectTransform rect, float yPosition)
    {
        IsMoving = true;
        // Runs on this persistent object, so the animation continues if the caller's object is
        // disabled.
        StartCoroutine(_MoveUpRect(rect, yPosition));
    }

    private IEnumerator _MoveUpRect(RectTransform rect, float yPosition)
    {
        float gravity = 30f;
        float velocity = 30f;
        float bounce = 2.0f;
        float lastTime = Time.realtimeSinceStartup;

        while (rect.anchoredPosition.y < yPosition  || bounce > 0)
        {
            velocity += gravity * (Time.realtimeSinceStartup - lastTime);
            lastTime = Time.realtimeSinceStartup;

            Vector2 _pos = rect.anchoredPosition;
            // The rect rises to yPosition and bounces twice with a -5 step, softer than the -10 of
            // the other movers.
            _pos.y = Mathf.Clamp(_pos.y + velocity, -2000, yPosition);
            rect.anchoredPosition = _pos;

            if (rect.anchoredPosition.y == yPosition && bounce > 0)
            {
                bounce -= 1;
                velocity = -5;
            }
            yield return null;
        }

        IsMoving = false;
        yield return null;
    }

    public void MoveDownRect(RectTransform rect, float yPosition)
    {
        IsMoving = true;
        StartCoroutine(_MoveDownRect(rect, yPosition));
    }

    private IEnumerator _MoveDownRect(RectTransform rect, float yPosition)
    {
        float gravity = 50f;
        float velocity = 10f;
        float bounce = 2.0f;
        float lastTime = Time.realtimeSinceStartup;
        
        // Also checked after each frame, so a rect destroyed mid-move ends the loop instead of
        // throwing.
        if (rect != null)
        {
            while (rect.anchoredPosition.y > yPosition || bounce > 0)
            {
                velocity += gravity * (Time.realtimeSinceStartup - lastTime);
                lastTime = Time.realtimeSinceStartup;

                Vector2 _pos = rect.anchoredPosition;
                // The lower clamp bound is the target, so the rect cannot pass below it.
                _pos.y = Mathf.Clamp(_pos.y - velocity, yPosition, 2000);
                rect.anchoredPosition = _pos;

                if (rect.anchoredPosition.y == yPosition && bounce > 0)
                {
                    bounce -= 1;
                    velocity = -10;
                }
                yield return null;
                
                if (rect == null)
                    break;
            }
        }

        IsMoving = false;
        yield return null;
    }

    public void MoveLeftRect(RectTransform rect, float xPosition)
    {
        IsMoving = true;
        StartCoroutine(_MoveLeftRect(rect, xPosition));
    }

    private IEnumerator _MoveLeftRect(RectTransform rect, float xPosition)
    {
        float gravity = 50f;
        float velocity = 10f;
        float bounce = 2.0f;
        float lastTime = Time.realtimeSinceStartup;

        // Same fall and two bounces as _MoveDownRect, along x toward xPosition.
        while (rect.anchoredPosition.x > xPosition || bounce > 0)
        {
            velocity += gravity * (Time.realtimeSinceStartup - lastTime);
            lastTime = Time.realtimeSinceStartup;

            Vector2 _pos = rect.anchoredPosition;
            _pos.x = Mathf.Clamp(_pos.x - velocity, xPosition, 2000);
            rect.anchoredPosition = _pos;

            if (rect.anchoredPosition.x == xPosition && bounce > 0)
            {
                bounce -= 1;
                velocity = -10;
            }
            yield return null;
        }

        IsMoving = false;
        yield return null;
    }
}
