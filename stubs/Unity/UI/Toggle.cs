// Stand-in for Unity's UI Toggle: holds isOn, raises onValueChanged when it is set anew, keeps its ToggleGroup to one on;
// a click (OnPointerClick) toggles it when it is active and interactable.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool>
		{
		}

		[SerializeField] private bool m_IsOn;
		[SerializeField] private ToggleGroup m_Group;
		private ToggleEvent m_OnValueChanged = new ToggleEvent();

		public ToggleEvent onValueChanged
		{
			get { return this.m_OnValueChanged; }
			set { this.m_OnValueChanged = value; }
		}

		public ToggleGroup group
		{
			get { return this.m_Group; }
			set
			{
				if (this.m_Group != null)
				{
					this.m_Group.UnregisterToggle(this);
				}
				this.m_Group = value;
				if (value != null)
				{
					value.RegisterToggle(this);
					if (this.m_IsOn && this.IsActive())
					{
						value.NotifyToggleOn(this);
					}
				}
			}
		}

		public bool isOn
		{
			get { return this.m_IsOn; }
			set { this.Set(value); }
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (this.IsActive() && this.IsInteractable())
			{
				this.isOn = !this.isOn;
			}
		}

		// As Unity: an enabled toggle is in its group, a disabled one out of it.
		private void OnEnable()
		{
			this.group = this.m_Group;
		}

		private void OnDisable()
		{
			if (this.m_Group != null)
			{
				this.m_Group.UnregisterToggle(this);
			}
		}

		// As Unity: in an active group, turning on turns the others off, and the last toggle on cannot be turned off;
		// the event fires whenever the value is set to a new one, also when the group keeps the toggle on.
		private void Set(bool value)
		{
			if (this.m_IsOn == value)
			{
				return;
			}
			this.m_IsOn = value;
			if (this.m_Group != null && this.IsActive())
			{
				if (this.m_IsOn || !this.m_Group.AnyTogglesOn())
				{
					this.m_IsOn = true;
					this.m_Group.NotifyToggleOn(this);
				}
			}
			this.m_OnValueChanged.Invoke(this.m_IsOn);
		}
	}
}
