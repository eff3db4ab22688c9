using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// Animates a loading label by cycling its trailing periods
/// </summary>
public class LoadingLabelScript : MonoBehaviour
{
	#region Variables

    [SerializeField] private float timeToUpdate;
    private Text label;

	#endregion

	#region Unity Callbacks

	// Use this for initialization
	void Start () 
	{
        label = GetComponent<Text>();
    }

	void OnEnable ()
	{
        StartCoroutine(LoadingAnimation());
	}
	
    #endregion

    #region Coroutines

	private IEnumerator LoadingAnimation()
	{
        // Use a style with multiple periods that sequentially appear 
        while (true)
		{
            yield return new WaitForSeconds(timeToUpdate);

            switch(label.text)
			{
                case "Loading":
                    label.text = "Loading.";
                    break;

                case "Loading.":
                    label.text = "Loading..";
                    break;

                case "Loading..":
                    label.text = "Loading...";
                    break;

                case "Loading...":
                    label.text = "Loading";
                    break;
			}
		}
	}

    #endregion
}
