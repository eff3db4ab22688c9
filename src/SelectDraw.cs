using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Moves the selection and settings panels in and out and switches the top text
/// </summary>
public class SelectDraw : MonoBehaviour 
{
    [SerializeField] private Transform panelDraws = null;
    [SerializeField] private Transform panelIpSelect = null;
	[SerializeField] private Transform panelSettings = null;

	// top text
	[SerializeField] private RectTransform topText = null;

    [SerializeField] private GameObject afterSelectCanvas = null;
     
    // original x position of the buttons
    private float panelDrawsOriginalX;
    private float panelIpSelectOriginalX;
    
	void Start () 
    {
        // The origins are read once here, so the panels must be at their on-screen positions when
        // the scene starts or ShowSelectDraw returns them to the wrong place.
        panelDrawsOriginalX = panelDraws.position.x;
        panelIpSelectOriginalX = panelIpSelect.position.x;
        // Subscribed in Start but removed in OnDisable, so a disable and re-enable leaves this
        // handler unsubscribed.
        GameEventManager.OnGameEvent += HandleOnGameEvent;		    		
	}    
    
    void OnDisable()
    {
        GameEventManager.OnGameEvent -= HandleOnGameEvent;
    }

    void HandleOnGameEvent (GameEvent e)
    {
        // enable or disable the particle based buttons if there is a marker found
        if(e.Type == GameEventType.ARMarkerFound)
        {
            ToggleParticleButtons(true);
        }
        else if(e.Type == GameEventType.ARMarkerLost)
        {
            ToggleParticleButtons(false);
        }
    }
    // hide the UI
    public void HideUI()
    {
        // Screen.width * 2 pushes the panel past the right edge on any screen size, while the
        // other two panels use fixed offsets to the left.
        panelDraws.DOMoveX(Screen.width * 2, 0.3f);
        panelIpSelect.DOMoveX(-400, 0.3f);
		panelSettings.DOMoveX(-500, 0.3f);

	}    

	public void SwitchTextTo( string text)
	{
		// animate the text up for 0.4 seconds
		topText.DOLocalMoveY(100, 0.4f ).onComplete = delegate() {
			// change the text to the one passed in
			topText.gameObject.GetComponent<Text>().text = text;
			// return the text to its original location
            topText.DOAnchorPos(new Vector2(0,0), 0.4f, false );
        };

	}

    // show select draw
    public void ShowSelectDraw()
    {
        // HideUI starts tweens on these panels first, and the DOMoveX calls below start new tweens
        // on the same transforms so the panels end at their original x.
        HideUI();
        panelDraws.DOMoveX(panelDrawsOriginalX, 0.3f);
        panelIpSelect.DOMoveX(panelIpSelectOriginalX, 0.3f);
		SwitchTextTo("Select your Book");
	} 
	// show scan login
	public void ShowScan()
	{
		HideUI ();
		SwitchTextTo ("Start Scan");
		// the scan UI lives in another canvas, so it gets enabled here
		afterSelectCanvas.SetActive (true);
	}
	public void ShowSettings()
	{
		HideUI ();
		SwitchTextTo ("Settings");
		// Zero is the on-screen x for the settings panel, and HideUI's -500 is its hidden
		// position.
		panelSettings.DOMoveX(0, 0.3f);
	}

    // toggle the button's visibility
    public void ToggleParticleButtons(bool visible)
    {
    }
}
