/*
 * Swaps between portrait and landscape background objects whenever the RectTransform's size
 * changes, in the editor as well. Before the swap it notifies windowResizeEvent subscribers. The
 * most recently awakened instance is kept in the static instance field.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
[ExecuteInEditMode]
public class WindowChange : UIBehaviour {

    public static WindowChange instance = null;

    [SerializeField]
    private GameObject backgroundsPortrait;
    [SerializeField]
    private GameObject backgroundsLandscape;
    private void Awake()
    {
        instance = this;
    }

    public OnWindowResize windowResizeEvent;
    protected override void OnRectTransformDimensionsChange()
    {
        base.OnRectTransformDimensionsChange();
        if (windowResizeEvent != null)
            windowResizeEvent();
        
        // This is integer division: 1080x1920 gives 1 (portrait) and 1920x1080 gives 0
        // (landscape), so any height at least equal to the width counts as portrait.
        if ((Screen.height/Screen.width) >= 1)
        {
            backgroundsPortrait.SetActive(true);
            backgroundsLandscape.SetActive(false);
         
        }
          
        else
        {
            backgroundsPortrait.SetActive(false);
            backgroundsLandscape.SetActive(true);
            // In landscape the background is sized six screen widths wide by one screen width
            // high, for example 11520 by 1920 on a 1920-wide screen.
            backgroundsLandscape.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width*6, Screen.width);
        }
           
      
    }
}

public delegate void OnWindowResize();
