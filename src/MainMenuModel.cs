/*
 * Restarts the assigned audio source on Start so that its clip plays after introSoundDelay
 * seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuModel : MonoBehaviour
{
	// ----------------------------------------
	#region Variables

	[SerializeField]
	private float introSoundDelay;

	[SerializeField]
	private AudioSource audioSource;

	#endregion

	// ----------------------------------------
	#region Unity API

	private void Start()
	{
		audioSource.Stop();
		audioSource.PlayDelayed(introSoundDelay);
	}

	#endregion
}
