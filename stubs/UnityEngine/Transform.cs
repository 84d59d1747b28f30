// Stand-in for the Unity engine: Transform, the hierarchy (parent, children, Find) with local and world
// position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentTransform;

		public Vector3 localPosition { get; set; } = Vector3.zero;
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		internal Transform()
		{
		}

		public Transform parent
		{
			get { return parentTransform; }
			set { SetParent(value, true); }
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.parentTransform != null)
					t = t.parentTransform;
				return t;
			}
		}

		public int childCount => children.Count;

		public Transform GetChild(int index)
		{
			// A bad index throws the list's ArgumentOutOfRangeException in this stub, where Unity
			// throws a UnityException (Transform child out of bounds).
			return children[index];
		}

		public IEnumerator GetEnumerator()
		{
			return new List<Transform>(children).GetEnumerator();
		}

		// A direct child by name; a path "a/b" goes down one level a name.
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				foreach (Transform child in t.children)
				{
					if (child.go.name == part)
					{
						next = child;
						break;
					}
				}
				if (next == null)
					return null;
				t = next;
			}
			return t;
		}

		public bool IsChildOf(Transform parent)
		{
			for (Transform t = this; t != null; t = t.parentTransform)
			{
				if (t == parent)
					return true;
			}
			return false;
		}

		public int GetSiblingIndex()
		{
			// A root object always answers 0 in this stub, unlike Unity, which gives its place
			// among the scene's root objects.
			return parentTransform != null ? parentTransform.children.IndexOf(this) : 0;
		}

		public void SetSiblingIndex(int index)
		{
			// A root object keeps its place in this stub, where Unity moves it among the scene's
			// root objects.
			if (parentTransform == null)
				return;
			List<Transform> list = parentTransform.children;
			list.Remove(this);
			list.Insert(Mathf.Clamp(index, 0, list.Count), this);
		}

		public void SetAsFirstSibling()
		{
			SetSiblingIndex(0);
		}

		public void SetAsLastSibling()
		{
			SetSiblingIndex(int.MaxValue);
		}

		public void SetParent(Transform parent)
		{
			SetParent(parent, true);
		}

		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			if (newParent == parentTransform)
				return;
			if (newParent != null && newParent.IsChildOf(this))
			{
				Debug.LogError("Cannot make " + name + " a child of its own child " + newParent.name);
				return;
			}
			Vector3 pos = position;
			Quaternion rot = rotation;
			Vector3 scale = lossyScale;
			bool wasActive = go.activeInHierarchy;
			bool wasLive = go.Live;
			Detach();
			if (newParent != null)
				Attach(newParent);
			else
				Engine.AddRoot(go);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 parentScale = parentTransform != null ? parentTransform.lossyScale : Vector3.one;
				localScale = new Vector3(Div(scale.x, parentScale.x), Div(scale.y, parentScale.y), Div(scale.z, parentScale.z));
			}
			bool nowActive = go.activeInHierarchy;
			if (wasLive && go.Live && nowActive != wasActive)
			{
				if (nowActive)
					Engine.Activate(go);
				else
					Engine.Deactivate(go);
			}
		}

		static float Div(float a, float b)
		{
			return b == 0f ? 0f : a / b;
		}

		internal void Attach(Transform newParent)
		{
			parentTransform = newParent;
			newParent.children.Add(this);
		}

		internal void Detach()
		{
			if (parentTransform != null)
				parentTransform.children.Remove(this);
			else
				Engine.roots.Remove(go);
			parentTransform = null;
		}

		public Vector3 position
		{
			get { return parentTransform != null ? parentTransform.TransformPoint(localPosition) : localPosition; }
			set { localPosition = parentTransform != null ? parentTransform.InverseTransformPoint(value) : value; }
		}

		public Quaternion rotation
		{
			get { return parentTransform != null ? parentTransform.rotation * localRotation : localRotation; }
			set { localRotation = parentTransform != null ? Quaternion.Inverse(parentTransform.rotation) * value : value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 localEulerAngles
		{
			get { return localRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}

		public Vector3 lossyScale => parentTransform != null ? Vector3.Scale(parentTransform.lossyScale, localScale) : localScale;

		public Vector3 TransformPoint(Vector3 point)
		{
			Vector3 p = localPosition + localRotation * Vector3.Scale(localScale, point);
			return parentTransform != null ? parentTransform.TransformPoint(p) : p;
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 p = parentTransform != null ? parentTransform.InverseTransformPoint(point) : point;
			p = Quaternion.Inverse(localRotation) * (p - localPosition);
			return new Vector3(Div(p.x, localScale.x), Div(p.y, localScale.y), Div(p.z, localScale.z));
		}

		// Rotates by the given Euler angles (degrees) in local space.
		public void Rotate(Vector3 eulers)
		{
			localRotation = localRotation * Quaternion.Euler(eulers);
		}

		public void Rotate(float xAngle, float yAngle, float zAngle)
		{
			Rotate(new Vector3(xAngle, yAngle, zAngle));
		}
	}
}
