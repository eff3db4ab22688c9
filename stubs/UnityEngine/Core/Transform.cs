// Stand-in for UnityEngine's Transform and RectTransform: the hierarchy, local/world position, rotation and
// scale through TRS matrices, and the RectTransform layout (anchors, pivot, sizeDelta, anchoredPosition).
// Every GameObject's transform is a RectTransform, so all of the state lives here.
using System.Collections;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform parentT;
		internal readonly List<Transform> kids = new List<Transform>();
		internal Vector2 anchored;
		internal float localZ;
		internal Quaternion rot = Quaternion.identity;
		internal Vector3 scale = Vector3.one;
		internal Vector2 aMin = new Vector2(0.5f, 0.5f), aMax = new Vector2(0.5f, 0.5f), piv = new Vector2(0.5f, 0.5f);
		internal Vector2 size = new Vector2(100f, 100f);

		internal Transform()
		{
		}

		internal void CopyFrom(Transform t)
		{
			anchored = t.anchored;
			localZ = t.localZ;
			rot = t.rot;
			scale = t.scale;
			aMin = t.aMin;
			aMax = t.aMax;
			piv = t.piv;
			size = t.size;
		}

		internal Rect LocalRect()
		{
			Vector2 ps = parentT == null ? Vector2.zero : parentT.LocalRect().size;
			var s = new Vector2((aMax.x - aMin.x) * ps.x + size.x, (aMax.y - aMin.y) * ps.y + size.y);
			return new Rect(-piv.x * s.x, -piv.y * s.y, s.x, s.y);
		}

		Vector2 AnchorReference()
		{
			if (parentT == null)
			{
				return Vector2.zero;
			}
			Rect r = parentT.LocalRect();
			return new Vector2(r.x + (aMin.x + (aMax.x - aMin.x) * piv.x) * r.width, r.y + (aMin.y + (aMax.y - aMin.y) * piv.y) * r.height);
		}

		public Transform parent
		{
			get { return parentT; }
			set { SetParent(value, true); }
		}

		/// <summary>
		/// Internal in this stub, whereas Unity's Transform.root is public.
		/// </summary>
		internal Transform root
		{
			get { return parentT == null ? this : parentT.root; }
		}

		public int childCount
		{
			get { return kids.Count; }
		}

		public Transform GetChild(int index)
		{
			return kids[index];
		}

		public IEnumerator GetEnumerator()
		{
			return kids.ToArray().GetEnumerator();
		}

		/// <summary>
		/// Internal here, whereas Unity's Transform.IsChildOf is public.
		/// </summary>
		internal bool IsChildOf(Transform p)
		{
			for (Transform t = this; t != null; t = t.parentT)
			{
				if (t == p)
				{
					return true;
				}
			}
			return false;
		}

		public void SetParent(Transform p)
		{
			SetParent(p, true);
		}

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == null)
			{
				p = null; // a destroyed parent counts as none
			}
			if (p == parentT)
			{
				return;
			}
			if (p != null && p.IsChildOf(this))
			{
				Debug.LogError("SetParent: " + name + " cannot become a child of its own child " + p.name);
				return;
			}
			Vector3 wp = position;
			Quaternion wr = rotation;
			Vector3 ws = lossyScale;
			bool wasActive = go.activeInHierarchy;
			parentT?.kids.Remove(this);
			parentT = p;
			p?.kids.Add(this);
			if (worldPositionStays)
			{
				rotation = wr;
				position = wp;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				scale = new Vector3(ps.x != 0f ? ws.x / ps.x : scale.x, ps.y != 0f ? ws.y / ps.y : scale.y, ps.z != 0f ? ws.z / ps.z : scale.z);
			}
			Engine.ActiveChanged(go, wasActive);
		}

		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				t = t.kids.Find(k => k.name == part);
				if (t == null)
				{
					return null;
				}
			}
			return t;
		}

		public Vector3 localPosition
		{
			get
			{
				Vector2 r = AnchorReference();
				return new Vector3(r.x + anchored.x, r.y + anchored.y, localZ);
			}
			set
			{
				Vector2 r = AnchorReference();
				anchored = new Vector2(value.x - r.x, value.y - r.y);
				localZ = value.z;
			}
		}

		public Quaternion localRotation
		{
			get { return rot; }
			set { rot = value; }
		}

		public Vector3 localScale
		{
			get { return scale; }
			set { scale = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return rot.eulerAngles; }
			set { rot = Quaternion.Euler(value); }
		}

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 m = Matrix4x4.TRS(localPosition, rot, scale);
				return parentT == null ? m : parentT.localToWorldMatrix * m;
			}
		}

		/// <summary>
		/// Internal here, whereas Unity exposes worldToLocalMatrix publicly.
		/// </summary>
		internal Matrix4x4 worldToLocalMatrix
		{
			get { return localToWorldMatrix.inverse; }
		}

		public Vector3 position
		{
			get { return parentT == null ? localPosition : parentT.localToWorldMatrix.MultiplyPoint3x4(localPosition); }
			set { localPosition = parentT == null ? value : parentT.worldToLocalMatrix.MultiplyPoint3x4(value); }
		}

		public Quaternion rotation
		{
			get { return parentT == null ? rot : parentT.rotation * rot; }
			set { rot = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		/// <summary>
		/// Internal here, whereas Unity's lossyScale is a public read-only property.
		/// </summary>
		internal Vector3 lossyScale
		{
			get { return parentT == null ? scale : Vector3.Scale(parentT.lossyScale, scale); }
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			return localToWorldMatrix.MultiplyPoint3x4(p);
		}

		public void Rotate(Vector3 eulers)
		{
			rot = rot * Quaternion.Euler(eulers);
		}

		public void Rotate(float x, float y, float z)
		{
			Rotate(new Vector3(x, y, z));
		}

		public void Rotate(Vector3 axis, float angle)
		{
			rot = rot * Quaternion.AngleAxis(angle, axis);
		}

	}

	public sealed class RectTransform : Transform
	{
		internal RectTransform()
		{
		}

		public Vector2 anchoredPosition
		{
			get { return anchored; }
			set { anchored = value; }
		}

		public Vector3 anchoredPosition3D
		{
			get { return new Vector3(anchored.x, anchored.y, localZ); }
			set
			{
				anchored = new Vector2(value.x, value.y);
				localZ = value.z;
			}
		}

		public Vector2 sizeDelta
		{
			get { return size; }
			set { size = value; }
		}

		public Vector2 anchorMin
		{
			get { return aMin; }
			set { aMin = value; }
		}

		public Vector2 anchorMax
		{
			get { return aMax; }
			set { aMax = value; }
		}

		public Vector2 pivot
		{
			get { return piv; }
			set { piv = value; }
		}

		public Rect rect
		{
			get { return LocalRect(); }
		}

		public Vector2 offsetMin
		{
			get { return new Vector2(anchored.x - size.x * piv.x, anchored.y - size.y * piv.y); }
			set
			{
				Vector2 d = value - offsetMin;
				size -= d;
				anchored += new Vector2(d.x * (1f - piv.x), d.y * (1f - piv.y));
			}
		}

		public Vector2 offsetMax
		{
			get { return new Vector2(anchored.x + size.x * (1f - piv.x), anchored.y + size.y * (1f - piv.y)); }
			set
			{
				Vector2 d = value - offsetMax;
				size += d;
				anchored += new Vector2(d.x * piv.x, d.y * piv.y);
			}
		}

	}
}
