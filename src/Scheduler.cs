using System.Collections;
using DG.Tweening;
using UnityEngine;

public class Scheduler : MonoBehaviour
{
    public static Scheduler Instance;
    private Coroutine waitCoroutine;
    private float waitTime;
    
    public void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(this);
        }
        else
        {
            DestroyImmediate(gameObject);
        }
    }

    public delegate void SchedulerEvent();

    public static event SchedulerEvent OnWaitEnded;

    /// <summary>
    /// Kills the given tween, then raises OnWaitEnded after time seconds through a DOTween delayed
    /// call, which is handed back in tween so that the next call can kill it.
    /// </summary>
    public void StartWait(ref Tween tween, float time)
    {
        if (tween != null)
        {
            DOTween.Kill(tween, false);
        }

        waitTime = time;
        
        tween = DOVirtual.DelayedCall(time, () => { WaitDone(); } );
    }

    private void WaitDone()
    {
        if (OnWaitEnded != null)
        {
            OnWaitEnded();
        }
    }

    private IEnumerator WaitToShowPopup()
    {
        if (waitTime <= 0f)
        {
            yield break;
        }

        yield return new WaitForSeconds(waitTime);

        if (OnWaitEnded != null)
        {
            OnWaitEnded();
        }
    }
}
