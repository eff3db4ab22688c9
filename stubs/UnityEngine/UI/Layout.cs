// Stand-in for Unity UI's layout components (UnityEngine.UI LayoutElement, layout groups,
// ContentSizeFitter, AspectRatioFitter, Mask) and UnityEngine.RectOffset, TextAnchor: plain data,
// no layout is computed.
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public enum TextAnchor
	{
		UpperLeft,
		UpperCenter,
		UpperRight,
		MiddleLeft,
		MiddleCenter,
		MiddleRight,
		LowerLeft,
		LowerCenter,
		LowerRight
	}

	public class RectOffset
	{
		public int left;
		public int right;
		public int top;
		public int bottom;
	}
}

namespace UnityEngine.UI
{
	/// <summary>
	/// An empty body: Unity's LayoutElement settings, such as minWidth, preferredHeight and
	/// flexibleWidth, don't exist here.
	/// </summary>
	public class LayoutElement : UIBehaviour
	{
	}

	public abstract class LayoutGroup : UIBehaviour
	{
		public RectOffset padding = new RectOffset();
		public TextAnchor childAlignment;
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		public float spacing;
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
	}

	public class GridLayoutGroup : LayoutGroup
	{
		public Vector2 cellSize = new Vector2(100f, 100f);
		public Vector2 spacing;
	}

	public class ContentSizeFitter : UIBehaviour
	{
	}

	public class AspectRatioFitter : UIBehaviour
	{
		public enum AspectMode
		{
			None,
			WidthControlsHeight,
			HeightControlsWidth,
			FitInParent,
			EnvelopeParent
		}

		public AspectMode aspectMode;
		public float aspectRatio = 1f;
	}

	public class Mask : UIBehaviour
	{
		public bool showMaskGraphic = true;
	}
}
