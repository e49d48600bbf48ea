// Stand-in for Unity's UI InputField: holds the text (raising onValueChanged when it changes), onEndEdit, and the focus.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class InputField : Selectable
	{
		[Serializable]
		public class SubmitEvent : UnityEvent<string>
		{
		}

		[Serializable]
		public class OnChangeEvent : UnityEvent<string>
		{
		}

		[SerializeField] private string m_Text = "";
		private bool focused;
		private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
		private SubmitEvent m_OnEndEdit = new SubmitEvent();

		public OnChangeEvent onValueChanged
		{
			get { return this.m_OnValueChanged; }
			set { this.m_OnValueChanged = value; }
		}

		public SubmitEvent onEndEdit
		{
			get { return this.m_OnEndEdit; }
			set { this.m_OnEndEdit = value; }
		}

		public string text
		{
			get { return this.m_Text; }
			set
			{
				string newText = value ?? "";
				if (this.m_Text == newText)
				{
					return;
				}
				this.m_Text = newText;
				this.m_OnValueChanged.Invoke(newText);
			}
		}

		public bool isFocused
		{
			get { return this.focused; }
		}

		/// Takes the focus when the field is active and interactable; no keyboard opens.
		public void ActivateInputField()
		{
			if (this.IsActive() && this.IsInteractable())
			{
				this.focused = true;
			}
		}

		public override void Select()
		{
			this.ActivateInputField();
		}
	}
}
