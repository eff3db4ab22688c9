/*
 * Sets animator triggers after a delay, goToActionB after one second or backToIdle after 0.8
 * seconds, each from its own coroutine.
 */
using System.Collections;
using UnityEngine;

public class ScratchController : MonoBehaviour {
	[SerializeField] Animator animator;
    [SerializeField] float zMovement = -0.35f ; 
    float offsetGoB = 1; // time to wait to execute goTo Action B
    float offsetGoIdle = .8f; 

    #region Public API

    void SetScratchNewPosition()
    {
        StartCoroutine(CallAnimation("goToActionB", offsetGoB));
    }

    public void ResetScratchDefaultPosition()
    {
        StartCoroutine(CallAnimation("backToIdle", offsetGoIdle));
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Coroutines are not cancelled, so overlapping requests each set their trigger when their own
    /// delay ends.
    /// </summary>
    private IEnumerator CallAnimation(string triggerID, float delay)
    {
        yield return new WaitForSeconds(delay);
        animator.SetTrigger(triggerID);
        yield return null;
    }

    #endregion
}
