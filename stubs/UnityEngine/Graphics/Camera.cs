// Stand-in for UnityEngine's Camera: projection, view and the screen/viewport/world conversions with
// Unity's formulas (camera looks down -z of its view space; screen is Screen's size or the target texture's).
// Nothing is drawn; the OnPreRender/OnPostRender messages to the camera's object and onPostRender are raised
// for each enabled camera once a frame, after LateUpdate, and renderers hear OnBecameVisible/OnBecameInvisible
// when the cameras start or stop seeing them.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

	public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }

	public class Camera : Behaviour
	{
		public delegate void CameraCallback(Camera cam);

		public static CameraCallback onPostRender;

		Matrix4x4? projection, worldToCamera;
		float? fixedAspect;

		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Color backgroundColor { get; set; } = new Color(0.192f, 0.302f, 0.475f, 0f);
		public DepthTextureMode depthTextureMode { get; set; }
		public RenderTexture targetTexture { get; set; }
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

		internal static Camera[] allCameras
		{
			get
			{
				List<Camera> r = new List<Camera>();
				foreach (Camera c in FindObjectsOfType<Camera>())
				{
					if (c.enabled && c.gameObject.activeInHierarchy)
					{
						r.Add(c);
					}
				}
				r.Sort((a, b) => a.depth.CompareTo(b.depth));
				return r.ToArray();
			}
		}

		// The enabled camera tagged MainCamera, else the first enabled camera.
		public static Camera main
		{
			get
			{
				Camera[] cams = allCameras;
				foreach (Camera c in cams)
				{
					if (c.gameObject.tag == "MainCamera")
					{
						return c;
					}
				}
				return cams.Length > 0 ? cams[0] : null;
			}
		}

		int TargetWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
		int TargetHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

		public Rect pixelRect
		{
			get { return new Rect(rect.x * TargetWidth, rect.y * TargetHeight, rect.width * TargetWidth, rect.height * TargetHeight); }
			set { rect = new Rect(value.x / TargetWidth, value.y / TargetHeight, value.width / TargetWidth, value.height / TargetHeight); }
		}

		public int pixelWidth { get { return (int)pixelRect.width; } }
		public int pixelHeight { get { return (int)pixelRect.height; } }

		public float aspect
		{
			get { return fixedAspect ?? (pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f); }
			set { fixedAspect = value; }
		}

		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (projection.HasValue)
				{
					return projection.Value;
				}
				if (orthographic)
				{
					return Matrix4x4.Ortho(-orthographicSize * aspect, orthographicSize * aspect, -orthographicSize, orthographicSize, nearClipPlane, farClipPlane);
				}
				return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
			}
			set { projection = value; }
		}

		public Matrix4x4 worldToCameraMatrix
		{
			get { return worldToCamera ?? Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse; }
			set { worldToCamera = value; }
		}

		public Matrix4x4 cameraToWorldMatrix { get { return worldToCameraMatrix.inverse; } }

		// x, y in 0..1 over the camera's rect; z is the distance in front of the camera.
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 v = worldToCameraMatrix.MultiplyPoint3x4(p);
			Vector4 c = projectionMatrix * new Vector4(v.x, v.y, v.z, 1f);
			if (c.w == 0f)
			{
				return new Vector3(0.5f, 0.5f, -v.z);
			}
			return new Vector3((c.x / c.w + 1f) * 0.5f, (c.y / c.w + 1f) * 0.5f, -v.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 p) { return ViewportToScreenPoint(WorldToViewportPoint(p)); }

		public Vector3 ViewportToScreenPoint(Vector3 p)
		{
			Rect r = pixelRect;
			return new Vector3(r.x + p.x * r.width, r.y + p.y * r.height, p.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 p)
		{
			Rect r = pixelRect;
			return new Vector3((p.x - r.x) / r.width, (p.y - r.y) / r.height, p.z);
		}

		// The view-space points on the near and far planes under a viewport point.
		void Unproject(Vector3 viewport, out Vector3 near, out Vector3 far)
		{
			Matrix4x4 inv = projectionMatrix.inverse;
			float x = viewport.x * 2f - 1f, y = viewport.y * 2f - 1f;
			Vector4 a = inv * new Vector4(x, y, -1f, 1f), b = inv * new Vector4(x, y, 1f, 1f);
			near = new Vector3(a.x, a.y, a.z) / a.w;
			far = new Vector3(b.x, b.y, b.z) / b.w;
		}

		public Vector3 ViewportToWorldPoint(Vector3 p)
		{
			Vector3 near, far;
			Unproject(p, out near, out far);
			// The point of the near-far line at view depth p.z (view space looks down -z).
			float t = Mathf.Approximately(far.z, near.z) ? 0f : (-p.z - near.z) / (far.z - near.z);
			return cameraToWorldMatrix.MultiplyPoint3x4(Vector3.LerpUnclamped(near, far, t));
		}

		public Vector3 ScreenToWorldPoint(Vector3 p) { return ViewportToWorldPoint(ScreenToViewportPoint(p)); }

		public Ray ViewportPointToRay(Vector3 p)
		{
			Vector3 near, far;
			Unproject(p, out near, out far);
			Matrix4x4 c2w = cameraToWorldMatrix;
			Vector3 a = c2w.MultiplyPoint3x4(near), b = c2w.MultiplyPoint3x4(far);
			return new Ray(a, b - a);
		}

		public Ray ScreenPointToRay(Vector3 p) { return ViewportPointToRay(ScreenToViewportPoint(p)); }

		// Nothing is drawn.
		public void Render() { }

		static readonly HashSet<Renderer> seen = new HashSet<Renderer>();

		// Each frame: a renderer that some enabled camera starts or stops seeing (its bounds in the view, its
		// layer in the culling mask) gets OnBecameVisible / OnBecameInvisible.
		internal static void UpdateVisibility()
		{
			Camera[] cams = allCameras;
			foreach (Renderer r in FindObjectsOfType<Renderer>())
			{
				bool visible = r.enabled && System.Array.Exists(cams, c => c.Sees(r));
				if (visible != seen.Contains(r))
				{
					if (visible)
					{
						seen.Add(r);
					}
					else
					{
						seen.Remove(r);
					}
					r.gameObject.SendMessage(visible ? "OnBecameVisible" : "OnBecameInvisible", SendMessageOptions.DontRequireReceiver);
				}
			}
			seen.RemoveWhere(r => r == null);
		}

		// The bounds' corners seen in front of the camera span a box that overlaps the view (or straddle the camera).
		bool Sees(Renderer r)
		{
			if ((cullingMask & (1 << r.gameObject.layer)) == 0)
			{
				return false;
			}
			Bounds b = r.bounds;
			Vector2 lo = Vector2.one * float.MaxValue, hi = Vector2.one * float.MinValue;
			bool front = false, behind = false;
			for (int i = 0; i < 8; i++)
			{
				Vector3 v = WorldToViewportPoint(b.center + Vector3.Scale(b.extents, new Vector3((i & 1) * 2 - 1, (i & 2) - 1, (i & 4) / 2 - 1)));
				if (v.z < nearClipPlane)
				{
					behind = true;
				}
				else if (v.z <= farClipPlane)
				{
					front = true;
					lo = Vector2.Min(lo, v);
					hi = Vector2.Max(hi, v);
				}
			}
			return front && (behind || (hi.x >= 0f && lo.x <= 1f && hi.y >= 0f && lo.y <= 1f));
		}

		internal static void RaiseRenderCallbacks()
		{
			foreach (Camera c in allCameras)
			{
				c.gameObject.SendMessage("OnPreRender", SendMessageOptions.DontRequireReceiver);
				c.gameObject.SendMessage("OnPostRender", SendMessageOptions.DontRequireReceiver);
				onPostRender?.Invoke(c);
			}
		}
	}
}
