using UnityEngine;
using ValnoNor.Base;
using ValnoNor.Utils;

namespace ValnoNor.Controls
{
	/// <summary>
	/// Turns the pointer messages on its collider into button events; an inactive button ignores presses.
	/// </summary>
	public class SB_Button : SB_Base
	{
		public const string MOUSE_DOWN = "MouseDown";
		public const string MOUSE_UP = "MouseUp";

		public delegate void ButtonEventDelegate(SB_Button btn, string eventType);
		public event ButtonEventDelegate OnButtonEvent;

		public bool isActive = true;

		/// <summary>
		/// The child holding the label's text field.
		/// </summary>
		public GameObject LabelGameObject
		{
			get { return transform.Find("label").gameObject; }
		}

		public string label
		{
			get { return LabelGameObject.GetComponent<SB_TextField>().text; }
			set { LabelGameObject.GetComponent<SB_TextField>().text = value; }
		}

		public void PlayAnimation(string state, int layer = -1)
		{
			Animator animator = GetComponent<Animator>();
			if (animator != null)
			{
				animator.Play(state, layer);
			}
		}

		private void OnMouseDown()
		{
			Raise(MOUSE_DOWN);
		}

		private void OnMouseUp()
		{
			Raise(MOUSE_UP);
		}

		private void Raise(string eventType)
		{
			if (isActive && OnButtonEvent != null)
			{
				OnButtonEvent(this, eventType);
			}
		}
	}
}
