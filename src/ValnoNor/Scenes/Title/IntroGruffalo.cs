/*
 * Drives the title-screen Gruffalo's idle behaviour on top of AnimatedSprite. SetState maps state
 * names either to Animator clips or to a separate tk2d blink animation, then passes the state on
 * to the base class. While _ready is set, UpdateIdle adds up elapsed milliseconds and, after a
 * random wait, SelectRandomState picks a blink, an idle or a look-right. A finished blink,
 * AnimationFinished and HeadLaughComplete all return the state to idle.
 */
using UnityEngine;
using System.Xml.Serialization;
using ValnoNor.Data;
using ValnoNor.Sound;
using ValnoNor.Games.Common.Sprites;
using ValnoNor.Utils;
namespace ValnoNor.Scenes.Title
{
	public class IntroGruffalo : AnimatedSprite
	{
		/// <summary>
		/// The counter these are compared with runs in milliseconds, so 24*60 = 1440 and 48*60 =
		/// 2880 give an idle pause of about 1.4 to 2.9 seconds.
		/// </summary>
		public float MinIdleTimeout 			= 24 * 60;
		public float MaxIdleTimeout 			= 48 * 60;
		protected float _timeoutMax 			= 48 * 60;
		
		protected float _timeoutCounter;
		
		/// <summary>
		/// A blink comes on every (BlinkFrequency + 1)th random pick, so the default 2 means every
		/// third pick.
		/// </summary>
		public int BlinkFrequency 				= 2;
		protected int _blinkCounter;
		
		public bool _ready						= false;
		public string _startState	= STATE_IDLE;
		
		private tk2dSpriteAnimator _blinkAnimator;
		private Animator _animator;
		
		public const string STATE_INIT_IDLE 	= "stateInitIdle";
		public const string STATE_IDLE 			= "stateIdle";
		public const string STATE_INTRO 		= "stateIntro";
		public const string STATE_SCRATCH 		= "stateScratch";
		public const string STATE_LOOK_RIGHT 	= "stateLookRight";
		public const string STATE_BLINK 		= "stateBlink";	
	
		protected override void Start()
		{
			_timeoutMax = MaxIdleTimeout;
			_blinkAnimator = transform.Find ("head/blink").GetComponent<tk2dSpriteAnimator>();
			_blinkAnimator.AnimationCompleted += HandleBlinkCompleted;
			_animator = transform.GetComponent<Animator>();
			base.Start();
			SetState(_startState);
		}
		
		public override void SetState(string state)
		{
			// With no Animator nothing plays, and the base class never sees the state change
			// either.
			if(_animator == null)
			{
				return;	
			}
			
			if(state == STATE_IDLE) _animator.Play("GruffaloIdle");
			else if(state == STATE_INTRO) _animator.Play("GruffaloIntro");
			else if(state == STATE_BLINK) _blinkAnimator.Play("blink");
			else if(state == STATE_SCRATCH) _animator.Play("GruffaloScratch");
			else if(state == STATE_LOOK_RIGHT) _animator.Play ("GruffaloLookRight");
	
			
			base.SetState(state);
		}
		
		public void AnimationFinished(){
			SetState(STATE_IDLE);
		}
		
		protected override void UpdateIdle()
		{
			if(_ready)
			{
				// deltaTime is in seconds, so multiplying by 1000 keeps the counter in the same
				// milliseconds as the timeouts.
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
			// The next wait is Min plus a whole-millisecond offset below Max - Min, for example
			// 1440 + 700 = 2140.
			_timeoutMax = MinIdleTimeout + (int)UnityEngine.Random.Range(0, (MaxIdleTimeout - MinIdleTimeout));
			
			//make the choice based on blink count and blink frequency
			int rnd;
			if(++_blinkCounter > BlinkFrequency)
			{
				_blinkCounter = 0;
				SetState(STATE_BLINK);
				return;
			}	
			
			// The integer Range excludes 10, so rnd is 0-9: 0-2 (30%) stay idle and 3-9 (70%) look
			// right, with 9 reaching the default.
			rnd = UnityEngine.Random.Range(0,10);
			
			switch (rnd)
			{
				case 0:
				case 1:
				case 2:
					SetState(STATE_IDLE);
					break;
				case 3:
				case 4:
				case 5:
				case 6:
				case 7:
				case 8:
				default:
					SetState(STATE_LOOK_RIGHT);
					break;
			}
		}
		
		void HandleBlinkCompleted (tk2dSpriteAnimator arg1, tk2dSpriteAnimationClip arg2)
		{
			SetState(STATE_IDLE);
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
				// Clearing the handler stops the blink clip from calling back into this object
				// after it is destroyed.
				_blinkAnimator.AnimationCompleted = null;
				_blinkAnimator = null;	
			}
			_animator = null;
		}

	}
}
