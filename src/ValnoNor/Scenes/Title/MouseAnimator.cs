/*
 * Mouse counterpart of the Gruffalo title sprite. The same millisecond idle timer runs while
 * _ready is set, but a timeout can only ever lead to a blink. The blink is a separate tk2d sprite
 * animator whose renderer is shown only while it plays. When it completes, it is hidden again and
 * the state goes back to idle.
 */
using UnityEngine;
using System.Xml.Serialization;
using ValnoNor.Data;
using ValnoNor.Sound;
using ValnoNor.Games.Common.Sprites;
using ValnoNor.Utils;
namespace ValnoNor.Scenes.Title
{
	public class MouseAnimator : AnimatedSprite
	{
		public float MinIdleTimeout 			= 24 * 60;
		public float MaxIdleTimeout 			= 48 * 60;
		protected float _timeoutMax 			= 48 * 60;
		
		protected float _timeoutCounter;
		
		public int BlinkFrequency 				= 2;
		protected int _blinkCounter;
		
		public bool _ready						= false;
		public string _startState	= STATE_IDLE;
		
		private tk2dSpriteAnimator _blinkAnimator;
		private Animator _animator;
		
		public const string STATE_INIT_IDLE 	= "stateInitIdle";
		public const string STATE_IDLE 			= "stateIdle";
		public const string STATE_INTRO 		= "stateIntro";
		public const string STATE_BLINK 		= "stateBlink";	

		protected override void Start()
		{
			_timeoutMax = MaxIdleTimeout;
			_blinkAnimator = transform.Find ("mouseBlink").GetComponent<tk2dSpriteAnimator>();
			_blinkAnimator.AnimationCompleted += HandleBlinkComplete;
			
			_blinkAnimator.renderer.enabled = false; // hide the animated bit til its needed
			
			_animator = transform.GetComponent<Animator>();
			base.Start();
			SetState(_startState);
		}
		
		public override void SetState(string state)
		{
			if(_animator == null)
			{
				return;	
			}
			// Idle starts no clip here; only the base class records the state, so the Animator is
			// left as it was.
			if(state == STATE_IDLE)	{
			}
			else if(state == STATE_INTRO) 		_animator.Play("MouseIntro");
			else if(state == STATE_BLINK){
				// The renderer is switched on just before playing, because Start hides it.
				_blinkAnimator.renderer.enabled = true;
				_blinkAnimator.Play("blink");
			} 	//animated
	
			
			base.SetState(state);
		}
		
		public void AnimationFinished(){
			SetState(STATE_IDLE);
		}
		
		private void HandleBlinkComplete (tk2dSpriteAnimator arg1, tk2dSpriteAnimationClip arg2)
		{
			print ("handle blink completed");
			// Hiding it before SetState keeps the blink sprite invisible until the next
			// STATE_BLINK.
			_blinkAnimator.renderer.enabled = false;
			SetState(STATE_IDLE);
		}
		
		protected override void UpdateIdle()
		{
			if(_ready)
			{
				_timeoutCounter += Time.deltaTime * 1000f;
				if(_timeoutCounter > _timeoutMax)
				{
					_timeoutCounter = 0;
					SelectRandomState();
				}
			}
		}
		
		protected virtual void SelectRandomState()
		{
			// The wait is re-rolled on every timeout. Only every (BlinkFrequency + 1)th timeout,
			// the third with the default 2, causes a blink, and the others change nothing.
			_timeoutMax = MinIdleTimeout + (int)UnityEngine.Random.Range(0, (MaxIdleTimeout - MinIdleTimeout));
			
			//make the choice based on blink count and blink frequency
			if(++_blinkCounter > BlinkFrequency)
			{
				_blinkCounter = 0;
				SetState(STATE_BLINK);
				return;
			}	
			
		}
		
		public void HeadLaughComplete(){
			_animator.Play("idle");
			SetState (STATE_IDLE);
			
		}
		
		protected override  void OnDestroy ()
		{
			base.OnDestroy ();
			
			if(_blinkAnimator != null)
			{
				// Assigning null drops every handler on the blink animator's AnimationCompleted,
				// not just this one.
				_blinkAnimator.AnimationCompleted = null;
				_blinkAnimator = null;	
			}
			_animator = null;
		}

	}
}
