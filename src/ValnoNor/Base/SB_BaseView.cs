/*
 * Base class for a view that moves through the states Intro, Idle, Outro and OutroComplete. Start
 * adds an animation controller that points back at the view, and subscribes to the SB_Button
 * components beneath it. AnimationComplete moves the view on only when the finished clip matches
 * the current state: the Intro's end enables the buttons and goes idle, and the end of the clip
 * started by PlayOutro leads to OutroComplete. Every change goes through SetState, which raises
 * OnStateChanged. Button presses are passed on through OnButton with the view added.
 */
using System.Collections.Generic;
using UnityEngine;
using ValnoNor.Animation;
using ValnoNor.Controls;

namespace ValnoNor.Base
{
	/// <summary>
	/// A view with a state, an animation controller that reports the end of its Intro and Outro, and the
	/// buttons beneath it, whose presses arrive at OnBtnHandler.
	/// </summary>
	public class SB_BaseView : SB_Base
	{
		public const string STATE_INTRO = "stateIntro";
		public const string STATE_IDLE = "stateIdle";
		public const string STATE_OUTRO = "stateOutro";
		public const string STATE_OUTRO_COMPLETE = "stateOutroComplete";

		public delegate void ButtonEventDelegate(SB_BaseView view, SB_Button btn, string eventType);
		public event ButtonEventDelegate OnButton;

		public delegate void StateChangedDelegate(SB_BaseView view, string state);
		public event StateChangedDelegate OnStateChanged;

		public List<SB_Button> buttons = new List<SB_Button>();

		/// <summary>
		/// Starting at STATE_INTRO lets the end of the Intro clip be accepted without any earlier
		/// SetState call.
		/// </summary>
		protected string _state = STATE_INTRO;
		/// <summary>
		/// Handed to the controller in Start, so assigning a new list to this field afterwards does
		/// not reach the controller.
		/// </summary>
		protected List<string> _animationStates = new List<string>(new string[] { "Intro", "Outro" });
		protected SB_AnimationController _animationController;
		protected string _outroAnimation = "Outro";

		protected override void Start()
		{
			_animationController = gameObject.AddComponent<SB_AnimationController>();
			_animationController.view = this;
			_animationController.animationStates = _animationStates;

			// Passing true includes inactive children, so hidden buttons are wired as well; a
			// button created after Start is not in the list.
			foreach (SB_Button btn in GetComponentsInChildren<SB_Button>(true))
			{
				buttons.Add(btn);
				btn.OnButtonEvent += OnBtnHandler;
			}
		}

		protected virtual void Init()
		{
		}

		protected virtual void Update()
		{
		}

		public virtual void SetState(string state)
		{
			_state = state;
			if (OnStateChanged != null)
			{
				OnStateChanged(this, state);
			}
		}

		public virtual void ButtonsEnabled(bool val)
		{
			foreach (SB_Button btn in buttons)
			{
				if (btn != null)
				{
					btn.isActive = val;
				}
			}
		}

		/// <summary>
		/// Buttons off and the Outro playing; its end calls OutroComplete.
		/// </summary>
		public void PlayOutro(string anim = "Outro")
		{
			_outroAnimation = anim;
			ButtonsEnabled(false);
			SetState(STATE_OUTRO);
			_animationController.PlayAnimation(anim);
		}

		public virtual void IntroComplete()
		{
			ButtonsEnabled(true);
			SetState(STATE_IDLE);
		}

		public virtual void OutroComplete()
		{
			SetState(STATE_OUTRO_COMPLETE);
		}

		/// <summary>
		/// Called by the animation controller when a listed state has played to its end.
		/// </summary>
		internal virtual void AnimationComplete(string state)
		{
			// Both the clip and the state must match, so an Intro that ends after PlayOutro has
			// run is ignored, and so is a second end of the outro clip.
			if (state == "Intro" && _state == STATE_INTRO)
			{
				IntroComplete();
			}
			else if (state == _outroAnimation && _state == STATE_OUTRO)
			{
				OutroComplete();
			}
		}

		protected virtual void OnBtnHandler(SB_Button btn, string eventType)
		{
			if (OnButton != null)
			{
				OnButton(this, btn, eventType);
			}
		}

		protected void LogButtonEvent(string eventName)
		{
			SB_Flurry.logEvent(eventName, new Dictionary<string, string> { { "view", gameObject.name } });
		}

		protected virtual void OnDestroy()
		{
			foreach (SB_Button btn in buttons)
			{
				btn.OnButtonEvent -= OnBtnHandler;
			}
			OnButton = null;
			OnStateChanged = null;
		}
	}
}
