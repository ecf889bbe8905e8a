/*
 * A one-shot countdown view. StartTimer arms it, and each Update subtracts the frame time. Once
 * the time left is zero or less, the timer stops and raises OnClockFinished a single time.
 * StartTimer(0) fires on the next frame, and calling StartTimer again restarts the count.
 */
using UnityEngine;
using ValnoNor.Base;

namespace ValnoNor.Games.Common.UI
{
	/// <summary>
	/// Counts down once from StartTimer, then tells its listeners.
	/// </summary>
	public class SB_Timer : SB_BaseView
	{
		public const string STATE_CLOCK_FINISHED = "stateClockFinished";

		public event StateChangedDelegate OnClockFinished;

		private float _timeLeft;
		private bool _running;

		public void StartTimer(float seconds)
		{
			_timeLeft = seconds;
			_running = true;
		}

		protected override void Update()
		{
			base.Update();
			if (!_running)
			{
				return;
			}
			_timeLeft -= Time.deltaTime;
			if (_timeLeft > 0)
			{
				return;
			}
			_running = false;
			if (OnClockFinished != null)
			{
				OnClockFinished(this, STATE_CLOCK_FINISHED);
			}
		}
	}
}
