/*
 * Lays out the GridLayoutGroup on this object to suit the device's aspect ratio. 9:16 gets centred
 * 300x300 cells with 160 vertical spacing. 3:4 and 2:3 get centred 220x280 cells with 40 spacing
 * each way. Both use zero padding, and any other ratio leaves the grid unchanged.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class BookShelf : MonoBehaviour {

    public List<StoreBook> books = new List<StoreBook>();	

	public void SetGridLayout()
    {
        GridLayoutGroup grid = GetComponent<GridLayoutGroup>();

        switch (Utils.GetDeviceAspectRatio())
        {
            case Utils.DeviceAspectRatio.NineBySixteen:

                grid.padding.left = 0;
                grid.padding.top = 0;
                grid.padding.right = 0;
                grid.padding.bottom = 0;
                grid.cellSize = new Vector2(300, 300);
                grid.spacing = new Vector2(0, 160);
                grid.childAlignment = TextAnchor.MiddleCenter;
                break;
            case Utils.DeviceAspectRatio.ThreeByFour:
            case Utils.DeviceAspectRatio.TwoByThree:

                grid.padding.left = 0;
                grid.padding.top = 0;
                grid.padding.right = 0;
                grid.padding.bottom = 0;
                grid.cellSize = new Vector2(220, 280);
                grid.spacing = new Vector2(40, 40);
                grid.childAlignment = TextAnchor.MiddleCenter;
                break;
        }
    }
}
