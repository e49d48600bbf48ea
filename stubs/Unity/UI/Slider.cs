// Stand-in for Unity's UI Slider: a value kept within min and max (whole numbers if asked), raising onValueChanged when it changes.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	/// <summary>
	/// Changing minValue, maxValue or wholeNumbers re-runs Set on the stored value, so that value
	/// can move and fire onValueChanged; the value getter rounds again when wholeNumbers.
	/// </summary>
	public class Slider : Selectable
	{
		[Serializable]
		public class SliderEvent : UnityEvent<float>
		{
		}

		[SerializeField] private float m_MinValue = 0f;
		[SerializeField] private float m_MaxValue = 1f;
		[SerializeField] private bool m_WholeNumbers;
		[SerializeField] private float m_Value;
		private SliderEvent m_OnValueChanged = new SliderEvent();

		public SliderEvent onValueChanged
		{
			get { return this.m_OnValueChanged; }
			set { this.m_OnValueChanged = value; }
		}

		public float minValue
		{
			get { return this.m_MinValue; }
			set
			{
				this.m_MinValue = value;
				this.Set(this.m_Value);
			}
		}

		public float maxValue
		{
			get { return this.m_MaxValue; }
			set
			{
				this.m_MaxValue = value;
				this.Set(this.m_Value);
			}
		}

		public bool wholeNumbers
		{
			get { return this.m_WholeNumbers; }
			set
			{
				this.m_WholeNumbers = value;
				this.Set(this.m_Value);
			}
		}

		public virtual float value
		{
			get { return this.m_WholeNumbers ? Mathf.Round(this.m_Value) : this.m_Value; }
			set { this.Set(value); }
		}

		private void Set(float input)
		{
			float clamped = Mathf.Clamp(input, this.m_MinValue, this.m_MaxValue);
			if (this.m_WholeNumbers)
			{
				clamped = Mathf.Round(clamped);
			}
			if (this.m_Value == clamped)
			{
				return;
			}
			this.m_Value = clamped;
			this.m_OnValueChanged.Invoke(clamped);
		}
	}
}
