/*
 * Auto-scrolls a RectTransform strip leftward by loopTimes widths using a DOTween tagged
 * MainScrollMovement. After each pass it idles counterTime seconds and then scrolls again, for as
 * long as the component is enabled. Enabling snaps the strip back to x = 0; only the first enable
 * waits timeToStartMoving before scrolling. A button-press game event on the Main view, or the
 * public StopMovingScroll, kills the tween and restarts the idle counter. Coroutines are started
 * by name so that StopCoroutine with the same string can stop them.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class MoveScrollEffect : MonoBehaviour
{
    [SerializeField]
    private float movementSpeed = 400f, counterTime = 5f;
    private float timeToStartMoving = 1.5f;
    private bool firstTime = true;
    private bool isMoving = false;
    private RectTransform rt;
    private float movementTime;
    private int loopTimes = 2;
    private bool isEnabled = false;

    private void OnEnable()
    {
        isEnabled = true;
        isMoving = false;

        StopCoroutine("Counter");

        DOTween.Kill("MainScrollMovement");
        rt = GetComponent<RectTransform>();
        // A zero-duration tween resets the strip to x = 0 at once. The running scroll is killed
        // first so it cannot overwrite the reset.
        rt.DOAnchorPosX(0f, 0f);

        GameEventManager.OnGameEvent += StopMovingScroll;

        StartCoroutine("MoveScroll", firstTime ? timeToStartMoving : 0f);
        firstTime = false;
    }

    private void OnDisable()
    {
        isEnabled = false;

        StopCoroutine("MoveScroll");
        StopCoroutine("Counter");

        GameEventManager.OnGameEvent -= StopMovingScroll;
    }

    private IEnumerator MoveScroll(float timeToStart)
    {
        yield return new WaitForSeconds(timeToStart);
        // Each pass is relative to the current position. With width 800, loopTimes 2 and speed
        // 400, a strip at 0 tweens to -1600 over 4 seconds.
        float finalPosX = rt.anchoredPosition.x - rt.sizeDelta.x * loopTimes;
        movementTime = Mathf.Abs((rt.sizeDelta.x * loopTimes) / movementSpeed);
        rt.DOAnchorPosX(finalPosX, movementTime).SetEase(Ease.InOutSine).SetId("MainScrollMovement");

        isMoving = true;

        yield return new WaitForSeconds(movementTime);

        isMoving = false;
        StartCounter();

        yield return null;
    }

    public void StopMovingScroll(GameEvent gameEvent)
    {
        if (gameEvent.Type == GameEventType.OnButtonPress && CanvasManager.CurrentView.ViewId == Views.Main)
        {
            StopCoroutine("MoveScroll");
            DOTween.Kill("MainScrollMovement");
            isMoving = false;
            StartCounter();
        }
    }

    public void StopMovingScroll()
    {
        StopCoroutine("MoveScroll");
        DOTween.Kill("MainScrollMovement");
        isMoving = false;
        StartCounter();
    }

    /// <summary>
    /// Restarts rather than stacks: any pending countdown is stopped before a new one begins, and
    /// none begins while disabled.
    /// </summary>
    public void StartCounter()
    {
        StopCoroutine("Counter");
        if (isEnabled)
            StartCoroutine("Counter");
    }

    private IEnumerator Counter()
    {
        yield return new WaitForSeconds(counterTime);
        if (!isMoving)
        {
            StartCoroutine("MoveScroll", 0f);
        }

        yield return null;
    }
}
