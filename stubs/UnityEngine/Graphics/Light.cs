// Stand-in for UnityEngine's Light: its settings as data (nothing is lit).
namespace UnityEngine
{
	public enum LightType { Spot, Directional, Point, Area }

	public class Light : Behaviour
	{
		public LightType type { get; set; } = LightType.Point;
		public Color color { get; set; } = Color.white;
		public float range { get; set; } = 10f;
	}
}
