using UnityEngine;
using ValnoNor.Base;

namespace ValnoNor.Games.Common.Sprites
{
	/// <summary>
	/// A character on a sprite with a state; UpdateIdle runs each frame while it is idle and not paused.
	/// </summary>
	public class AnimatedSprite : SB_Base
	{
		public const string STATE_IDLE = "stateIdle";

		protected string _state = STATE_IDLE;
		protected tk2dSprite _tk2dSprite;
		protected bool _paused;

		protected override void Start()
		{
			_tk2dSprite = GetComponent<tk2dSprite>();
		}

		public virtual void SetState(string state)
		{
			_state = state;
		}

		public virtual void Pause(bool val)
		{
			_paused = val;
		}

		public void ShowSprite(string spriteName)
		{
			if (_tk2dSprite != null)
			{
				_tk2dSprite.SetSprite(spriteName);
			}
		}

		protected virtual void Update()
		{
			if (!_paused && _state == STATE_IDLE)
			{
				UpdateIdle();
			}
		}

		protected virtual void UpdateIdle()
		{
		}

		protected virtual void OnDestroy()
		{
		}
	}
}
