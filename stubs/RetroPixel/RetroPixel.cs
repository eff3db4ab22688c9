// Stand-in for AlpacaSound's RetroPixel camera effect: a plain component holding the settings src
// writes (nothing is drawn here).
using UnityEngine;

namespace AlpacaSound
{
	public class RetroPixel : MonoBehaviour
	{
		public int horizontalResolution;
		public int verticalResolution;
		public int numColors;
		public Color color0;
		public Color color1;
	}
}
