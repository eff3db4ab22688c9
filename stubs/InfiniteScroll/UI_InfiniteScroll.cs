// Stand-in for UI Extensions' UI_InfiniteScroll (horizontal, as src uses it): Init takes the items
// under the ScrollRect's content and stops the layout from placing them; each frame an item that
// drifts more than half the row away from the middle of the view moves to the other end, so the row
// never ends. Reset forgets the items (putting them back where Init found them when asked).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_InfiniteScroll : MonoBehaviour
{
	readonly List<RectTransform> items = new List<RectTransform>();
	readonly List<Vector2> startPositions = new List<Vector2>();
	RectTransform content;
	float span;

	public void Init()
	{
		Reset(false);
		content = GetComponent<ScrollRect>().content;
		for (int i = 0; i < content.childCount; i++)
		{
			var item = (RectTransform)content.GetChild(i);
			items.Add(item);
			startPositions.Add(item.anchoredPosition);
		}
		if (items.Count < 2)
			return;
		span = items.Count * Mathf.Abs(items[1].anchoredPosition.x - items[0].anchoredPosition.x);
		var layout = content.GetComponent<HorizontalLayoutGroup>();
		if (layout != null)
			layout.enabled = false;
		var fitter = content.GetComponent<ContentSizeFitter>();
		if (fitter != null)
			fitter.enabled = false;
	}

	public void Reset(bool restorePositions)
	{
		for (int i = 0; restorePositions && i < items.Count; i++)
			if (items[i] != null)
				items[i].anchoredPosition = startPositions[i];
		items.Clear();
		startPositions.Clear();
		span = 0f;
	}

	void Update()
	{
		if (span <= 0f)
			return;
		// The middle of the view in the content's coordinates.
		float middle = ((RectTransform)transform).rect.width / 2f - content.anchoredPosition.x;
		foreach (var item in items)
		{
			float offset = item.anchoredPosition.x - middle;
			if (offset > span / 2f)
				item.anchoredPosition -= new Vector2(span, 0f);
			else if (offset < -span / 2f)
				item.anchoredPosition += new Vector2(span, 0f);
		}
	}
}
