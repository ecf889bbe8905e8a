using System.Collections.Generic;
using ValnoNor.Base;

namespace ValnoNor.Games.Common
{
	/// <summary>
	/// A help popup of tutorial sections played in turn after its Intro, which skipIntro skips.
	/// </summary>
	public class Help : SB_BasePopup
	{
		public bool skipIntro = false;

		protected List<string> _tutorialScreens = new List<string>();
		protected int _currentTutorial = -1;
		private bool _sectionShowing;

		public override void IntroComplete()
		{
			base.IntroComplete();
			PlayNextTutorial();
		}

		/// <summary>
		/// The next section, back to the first after the last.
		/// </summary>
		protected void PlayNextTutorial()
		{
			_currentTutorial = (_currentTutorial + 1) % _tutorialScreens.Count;
			SwitchTutorialSection();
		}

		public virtual void SwitchTutorialSection()
		{
			_sectionShowing = true;
		}

		protected virtual void UpdateTutorial()
		{
		}

		protected override void Update()
		{
			base.Update();
			if (skipIntro && _state == STATE_INTRO)
			{
				IntroComplete();
			}
			if (_sectionShowing && _state != STATE_OUTRO)
			{
				UpdateTutorial();
			}
		}
	}
}
