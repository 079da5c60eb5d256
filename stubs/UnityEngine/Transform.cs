// Stand-in for the Unity engine (Transform, RectTransform): the hierarchy and local/world position,
// rotation and scale composed as in Unity.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform parent_;
		internal readonly List<Transform> children_ = new List<Transform>();
		[SerializeField] private Vector3 localPosition_ = Vector3.zero;
		[SerializeField] private Quaternion localRotation_ = Quaternion.identity;
		[SerializeField] private Vector3 localScale_ = Vector3.one;

		public Vector3 localPosition
		{
			get { return localPosition_; }
			set { localPosition_ = value; }
		}

		public Quaternion localRotation
		{
			get { return localRotation_; }
			set { localRotation_ = value; }
		}

		public Vector3 localScale
		{
			get { return localScale_; }
			set { localScale_ = value; }
		}

		public Transform parent
		{
			get { return parent_; }
			set { SetParent(value, true); }
		}

		public Vector3 position
		{
			get { return parent_ == null ? localPosition_ : parent_.TransformPoint(localPosition_); }
			set { localPosition_ = parent_ == null ? value : parent_.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parent_ == null ? localRotation_ : parent_.rotation * localRotation_; }
			set { localRotation_ = parent_ == null ? value : Quaternion.Inverse(parent_.rotation) * value; }
		}

		public Vector3 lossyScale
		{
			get { return parent_ == null ? localScale_ : Vector3.Scale(parent_.lossyScale, localScale_); }
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
			set { rotation = Quaternion.LookRotation(value); }
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			// Scales by lossyScale and then rotates, so under a rotated parent with uneven scale
			// the result can differ from Unity, which applies the full matrix and so can skew.
			return position + rotation * Vector3.Scale(lossyScale, p);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			var s = lossyScale;
			var local = Quaternion.Inverse(rotation) * (p - position);
			return new Vector3(Div(local.x, s.x), Div(local.y, s.y), Div(local.z, s.z));
		}

		private static float Div(float a, float b)
		{
			return b == 0f ? 0f : a / b;
		}

		public int childCount
		{
			get { return children_.Count; }
		}

		public Transform GetChild(int index)
		{
			return children_[index];
		}

		/// <summary>A child by name, or by a path "a/b" below this transform.</summary>
		public Transform FindChild(string name)
		{
			var t = this;
			foreach (var part in name.Split('/'))
			{
				Transform found = null;
				foreach (var child in t.children_)
				{
					if (child.gameObject.name == part)
					{
						found = child;
						break;
					}
				}
				if (found == null)
				{
					return null;
				}
				t = found;
			}
			return t;
		}

		public bool IsChildOf(Transform other)
		{
			for (var t = this; t != null; t = t.parent_)
			{
				if (t == other)
				{
					return true;
				}
			}
			return false;
		}

		public void SetAsFirstSibling()
		{
			// Only a transform with a parent is moved; Unity also reorders a root among its
			// scene's roots.
			if (parent_ != null)
			{
				parent_.children_.Remove(this);
				parent_.children_.Insert(0, this);
			}
		}

		public void SetParent(Transform newParent)
		{
			SetParent(newParent, true);
		}

		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			if (newParent == parent_)
			{
				return;
			}
			Vector3 pos = position;
			Quaternion rot = rotation;
			Vector3 scale = lossyScale;
			var oldScene = Engine.SceneOf(gameObject);
			bool oldAsset = Engine.RootOf(gameObject).isAsset_;
			if (parent_ != null)
			{
				parent_.children_.Remove(this);
			}
			else
			{
				Engine.RemoveRoot(gameObject);
			}
			parent_ = newParent;
			if (parent_ != null)
			{
				parent_.children_.Add(this);
				gameObject.scene_ = null;
			}
			else
			{
				gameObject.scene_ = oldScene;
				gameObject.isAsset_ = oldAsset;
				Engine.AddRoot(gameObject);
			}
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				var ps = parent_ == null ? Vector3.one : parent_.lossyScale;
				localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			Engine.Refresh(gameObject);
		}

		public IEnumerator GetEnumerator()
		{
			return children_.ToArray().GetEnumerator();
		}
	}

	/// <summary>
	/// Offsets and size are stored apart here; in Unity setting offsetMin or offsetMax also changes
	/// sizeDelta and the anchored position.
	/// </summary>
	public class RectTransform : Transform
	{
		[SerializeField] private Vector2 offsetMin_;
		[SerializeField] private Vector2 offsetMax_;
		[SerializeField] private Vector2 sizeDelta_;

		public Vector2 offsetMin
		{
			get { return offsetMin_; }
			set { offsetMin_ = value; }
		}

		public Vector2 offsetMax
		{
			get { return offsetMax_; }
			set { offsetMax_ = value; }
		}

		public Vector2 sizeDelta
		{
			get { return sizeDelta_; }
			set { sizeDelta_ = value; }
		}
	}
}
