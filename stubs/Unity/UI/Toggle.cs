// Stand-in for Unity's UI Toggle: holds isOn, raises onValueChanged when it changes, and keeps its ToggleGroup to one on.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Toggle : Selectable
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool>
		{
		}

		[SerializeField] private bool m_IsOn;
		private ToggleGroup m_Group;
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

		// As Unity: in an active group, turning on turns the others off, and the last toggle on cannot be turned off.
		private void Set(bool value)
		{
			bool previous = this.m_IsOn;
			this.m_IsOn = value;
			if (this.m_Group != null && this.IsActive())
			{
				if (this.m_IsOn || !this.m_Group.AnyTogglesOn())
				{
					this.m_IsOn = true;
					this.m_Group.NotifyToggleOn(this);
				}
			}
			if (previous != this.m_IsOn)
			{
				this.m_OnValueChanged.Invoke(this.m_IsOn);
			}
		}
	}
}
