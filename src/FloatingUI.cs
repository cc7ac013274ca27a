/*
 * Makes a UI element bob: each cycle rises for 30 frames, then falls for 30 frames, at 30 units
 * per second, starting from the position read in Awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FloatingUI : MonoBehaviour
{
    private RectTransform rect;
    private Vector2 _defaultPos;
    private void Awake()
    {
        rect = GetComponent<RectTransform>();
        _defaultPos = rect.anchoredPosition;
    }

    private void OnEnable()
    {
        // Restarting on each enable drops any running loop and snaps back to the start position,
        // so repeated enables never stack motion.
        StopAllCoroutines();
        StartCoroutine(Float());
    }

    IEnumerator Float()
    {
        float lastTime = Time.time;
        rect.anchoredPosition = _defaultPos;
        while (true)
        {
            for (int i = 0; i < 30; i++)
            {
                rect.anchoredPosition += Vector2.up * (Time.time - lastTime) * 30;
                lastTime = Time.time;
                yield return null;
            }
            for (int i = 0; i < 30; i++)
            {
                rect.anchoredPosition -= Vector2.up * (Time.time - lastTime) * 30;
                lastTime = Time.time;
                yield return null;
            }
            // The frame between cycles moves nothing, so the next rise counts only its own frames.
            lastTime = Time.time;
            yield return null;
        }
    }

}
