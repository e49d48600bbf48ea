// Stand-in for Unity's Transform and RectTransform: the hierarchy with plain position, rotation, scale and size values.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		private Vector3 localPositionValue = Vector3.zero;
		private Quaternion localRotationValue = Quaternion.identity;
		private Vector3 localScaleValue = Vector3.one;

		internal Transform()
		{
		}

		public Vector3 localPosition
		{
			get { return this.localPositionValue; }
			set { this.localPositionValue = value; }
		}

		public Quaternion localRotation
		{
			get { return this.localRotationValue; }
			set { this.localRotationValue = value; }
		}

		public Vector3 localScale
		{
			get { return this.localScaleValue; }
			set { this.localScaleValue = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return this.localRotationValue.eulerAngles; }
			set { this.localRotationValue = Quaternion.Euler(value); }
		}

		public Vector3 position
		{
			get { return this.parentTransform == null ? this.localPositionValue : this.parentTransform.TransformPoint(this.localPositionValue); }
			set { this.localPositionValue = this.parentTransform == null ? value : this.parentTransform.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return this.parentTransform == null ? this.localRotationValue : this.parentTransform.rotation * this.localRotationValue; }
			set { this.localRotationValue = this.parentTransform == null ? value : Quaternion.Inverse(this.parentTransform.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return this.rotation.eulerAngles; }
			set { this.rotation = Quaternion.Euler(value); }
		}

		public Vector3 lossyScale
		{
			get { return this.parentTransform == null ? this.localScaleValue : Vector3.Scale(this.parentTransform.lossyScale, this.localScaleValue); }
		}

		public Vector3 forward { get { return this.rotation * Vector3.forward; } }
		public Vector3 up { get { return this.rotation * Vector3.up; } }
		public Vector3 right { get { return this.rotation * Vector3.right; } }

		public Vector3 TransformPoint(Vector3 point)
		{
			// This goes through lossyScale, so under a rotated parent with uneven scale the point
			// can differ from Unity, which applies the full localToWorldMatrix; position reads and
			// writes use this path too.
			return this.position + this.rotation * Vector3.Scale(this.lossyScale, point);
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 scale = this.lossyScale;
			Vector3 local = Quaternion.Inverse(this.rotation) * (point - this.position);
			return new Vector3(scale.x != 0f ? local.x / scale.x : 0f, scale.y != 0f ? local.y / scale.y : 0f, scale.z != 0f ? local.z / scale.z : 0f);
		}

		public Vector3 TransformDirection(Vector3 direction)
		{
			return this.rotation * direction;
		}

		public Vector3 InverseTransformDirection(Vector3 direction)
		{
			return Quaternion.Inverse(this.rotation) * direction;
		}

		public void Translate(Vector3 translation)
		{
			this.position += this.rotation * translation;
		}

		public void Translate(float x, float y, float z)
		{
			this.Translate(new Vector3(x, y, z));
		}

		public void Rotate(Vector3 axis, float angle)
		{
			this.Rotate(axis, angle, Space.Self);
		}

		public void Rotate(Vector3 axis, float angle, Space relativeTo)
		{
			Quaternion turn = Quaternion.AngleAxis(angle, axis);
			if (relativeTo == Space.Self)
			{
				this.localRotationValue = this.localRotationValue * turn;
			}
			else
			{
				this.rotation = turn * this.rotation;
			}
		}

		public void Rotate(Vector3 eulerAngles)
		{
			this.localRotationValue = this.localRotationValue * Quaternion.Euler(eulerAngles);
		}

		public void Rotate(float xAngle, float yAngle, float zAngle)
		{
			this.Rotate(new Vector3(xAngle, yAngle, zAngle));
		}

		public void LookAt(Transform target)
		{
			this.LookAt(target.position);
		}

		public void LookAt(Vector3 worldPosition)
		{
			Vector3 d = (worldPosition - this.position).normalized;
			if (d == Vector3.zero)
			{
				return;
			}
			float yaw = Mathf.Atan2(d.x, d.z) * Mathf.Rad2Deg;
			float pitch = -(float)Math.Asin(Mathf.Clamp(d.y, -1f, 1f)) * Mathf.Rad2Deg;
			this.rotation = Quaternion.Euler(pitch, yaw, 0f);
		}

		////////////////////
		// HIERARCHY
		////////////////////

		public Transform parent
		{
			get { return this.parentTransform; }
			set { this.SetParent(value, true); }
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.parentTransform != null)
				{
					t = t.parentTransform;
				}
				return t;
			}
		}

		public int childCount
		{
			get { return this.children.Count; }
		}

		public void SetParent(Transform parent)
		{
			this.SetParent(parent, true);
		}

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (parent == this.parentTransform)
			{
				return;
			}
			Vector3 worldPosition = this.position;
			Quaternion worldRotation = this.rotation;
			Vector3 worldScale = this.lossyScale;
			bool wasActive = this.gameObject.activeInHierarchy;
			this.SetParentInternal(parent);
			if (worldPositionStays)
			{
				this.position = worldPosition;
				this.rotation = worldRotation;
				Vector3 parentScale = parent == null ? Vector3.one : parent.lossyScale;
				this.localScaleValue = new Vector3(parentScale.x != 0f ? worldScale.x / parentScale.x : 0f, parentScale.y != 0f ? worldScale.y / parentScale.y : 0f, parentScale.z != 0f ? worldScale.z / parentScale.z : 0f);
			}
			bool isActive = this.gameObject.activeInHierarchy;
			if (!wasActive && isActive)
			{
				Engine.OnHierarchyActivated(this.gameObject);
			}
			else if (wasActive && !isActive)
			{
				Engine.OnHierarchyDeactivated(this.gameObject);
			}
		}

		internal void SetParentInternal(Transform parent)
		{
			if (this.parentTransform != null)
			{
				this.parentTransform.children.Remove(this);
			}
			this.parentTransform = parent;
			if (parent != null)
			{
				parent.children.Add(this);
				this.gameObject.isAsset = parent.gameObject.isAsset;
			}
		}

		public Transform GetChild(int index)
		{
			// A placeholder's children are absent: a blank child stands for each index it lacks.
			while (this.gameObject.isPlaceholder && index >= this.children.Count)
			{
				Engine.CreatePlaceholder("Child" + this.children.Count, this.gameObject.isAsset, this, this.gameObject.placeholderDepth + 1);
			}
			// In this stub an index below zero, or past the children on an object that is not a
			// placeholder, throws ArgumentOutOfRangeException from the list, where Unity throws a
			// UnityException for a child out of bounds.
			return this.children[index];
		}

		public int GetSiblingIndex()
		{
			return this.parentTransform == null ? 0 : this.parentTransform.children.IndexOf(this);
		}

		public void SetSiblingIndex(int index)
		{
			if (this.parentTransform == null)
			{
				return;
			}
			List<Transform> siblings = this.parentTransform.children;
			siblings.Remove(this);
			siblings.Insert(Mathf.Clamp(index, 0, siblings.Count), this);
		}

		public void SetAsFirstSibling()
		{
			this.SetSiblingIndex(0);
		}

		public void SetAsLastSibling()
		{
			this.SetSiblingIndex(int.MaxValue);
		}

		public void DetachChildren()
		{
			foreach (Transform child in this.children.ToArray())
			{
				child.SetParent(null, true);
			}
		}

		public bool IsChildOf(Transform parent)
		{
			for (Transform t = this; t != null; t = t.parentTransform)
			{
				if (t == parent)
				{
					return true;
				}
			}
			return false;
		}

		public Transform Find(string name)
		{
			Transform current = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				foreach (Transform child in current.children)
				{
					if (child.name == part)
					{
						next = child;
						break;
					}
				}
				if (next == null && current.gameObject.isPlaceholder)
				{
					// A placeholder's named child is a placeholder too, as the absent prefab would have carried it.
					next = Engine.CreatePlaceholder(part, current.gameObject.isAsset, current, current.gameObject.placeholderDepth + 1).transform;
				}
				if (next == null)
				{
					return null;
				}
				current = next;
			}
			return current;
		}

		public Transform FindChild(string name)
		{
			return this.Find(name);
		}

		public IEnumerator GetEnumerator()
		{
			return this.children.ToArray().GetEnumerator();
		}
	}

	public enum Space
	{
		World,
		Self
	}

	public sealed class RectTransform : Transform
	{
		private Vector2 sizeDeltaValue = new Vector2(100f, 100f);
		private Vector2 anchorMinValue = new Vector2(0.5f, 0.5f);
		private Vector2 anchorMaxValue = new Vector2(0.5f, 0.5f);
		private Vector2 pivotValue = new Vector2(0.5f, 0.5f);

		public enum Edge
		{
			Left,
			Right,
			Top,
			Bottom
		}

		public enum Axis
		{
			Horizontal,
			Vertical
		}

		public Vector2 anchoredPosition
		{
			// In this stub anchoredPosition is just the local x and y. In Unity it is the pivot's
			// offset from the anchor reference point, which matches localPosition only when that
			// point sits on the parent's pivot.
			get { return new Vector2(this.localPosition.x, this.localPosition.y); }
			set { this.localPosition = new Vector3(value.x, value.y, this.localPosition.z); }
		}

		public Vector3 anchoredPosition3D
		{
			get { return this.localPosition; }
			set { this.localPosition = value; }
		}

		public Vector2 sizeDelta
		{
			get { return this.sizeDeltaValue; }
			set { this.sizeDeltaValue = value; }
		}

		public Vector2 anchorMin
		{
			get { return this.anchorMinValue; }
			set { this.anchorMinValue = value; }
		}

		public Vector2 anchorMax
		{
			get { return this.anchorMaxValue; }
			set { this.anchorMaxValue = value; }
		}

		public Vector2 pivot
		{
			get { return this.pivotValue; }
			set { this.pivotValue = value; }
		}

		public Vector2 offsetMin
		{
			get { return this.anchoredPosition - Vector2.Scale(this.sizeDeltaValue, this.pivotValue); }
			set
			{
				Vector2 change = value - this.offsetMin;
				this.sizeDeltaValue -= change;
				this.anchoredPosition += Vector2.Scale(change, Vector2.one - this.pivotValue);
			}
		}

		public Vector2 offsetMax
		{
			get { return this.anchoredPosition + Vector2.Scale(this.sizeDeltaValue, Vector2.one - this.pivotValue); }
			set
			{
				Vector2 change = value - this.offsetMax;
				this.sizeDeltaValue += change;
				this.anchoredPosition += Vector2.Scale(change, this.pivotValue);
			}
		}

		/// The rectangle in local space: the anchors' share of the parent's size plus sizeDelta, placed by the pivot.
		public Rect rect
		{
			get
			{
				Vector2 size = this.Size;
				return new Rect(-this.pivotValue.x * size.x, -this.pivotValue.y * size.y, size.x, size.y);
			}
		}

		private Vector2 Size
		{
			get
			{
				RectTransform parentRect = this.parent as RectTransform;
				Vector2 parentSize = parentRect != null ? parentRect.Size : new Vector2(Screen.width, Screen.height);
				return Vector2.Scale(parentSize, this.anchorMaxValue - this.anchorMinValue) + this.sizeDeltaValue;
			}
		}

		public void GetWorldCorners(Vector3[] fourCornersArray)
		{
			// A null array or one shorter than four throws here, where Unity logs an error and
			// returns.
			this.GetLocalCorners(fourCornersArray);
			for (int i = 0; i < 4; i++)
			{
				fourCornersArray[i] = this.TransformPoint(fourCornersArray[i]);
			}
		}

		public void GetLocalCorners(Vector3[] fourCornersArray)
		{
			Rect r = this.rect;
			fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
			fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
			fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
			fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
		}

		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			RectTransform parentRect = this.parent as RectTransform;
			Vector2 parentSize = parentRect != null ? parentRect.Size : new Vector2(Screen.width, Screen.height);
			int i = (int)axis;
			Vector2 delta = this.sizeDeltaValue;
			delta[i] = size - parentSize[i] * (this.anchorMaxValue[i] - this.anchorMinValue[i]);
			this.sizeDeltaValue = delta;
		}

		public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
		{
			int axis = (edge == Edge.Top || edge == Edge.Bottom) ? 1 : 0;
			bool end = edge == Edge.Top || edge == Edge.Right;
			float anchor = end ? 1f : 0f;
			Vector2 min = this.anchorMinValue;
			Vector2 max = this.anchorMaxValue;
			min[axis] = anchor;
			max[axis] = anchor;
			this.anchorMinValue = min;
			this.anchorMaxValue = max;
			Vector2 delta = this.sizeDeltaValue;
			delta[axis] = size;
			this.sizeDeltaValue = delta;
			Vector2 position = this.anchoredPosition;
			position[axis] = end ? -inset - size * (1f - this.pivotValue[axis]) : inset + size * this.pivotValue[axis];
			this.anchoredPosition = position;
		}

		/// <summary>
		/// Empty in this stub, where Unity recomputes the rect data; nothing is cached here,
		/// because rect and the corners are worked out on each read.
		/// </summary>
		public void ForceUpdateRectTransforms()
		{
		}
	}
}
