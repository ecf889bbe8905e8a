using ValnoNor.Base;
using ValnoNor.Controls;

namespace ValnoNor.Games.Common
{
	/// <summary>
	/// Level buttons named level1_btn, level2_btn, …; the levels up to one past skillLevel are open.
	/// </summary>
	public class DifficultySelect : SB_BaseView
	{
		public void LockButtons(int skillLevel, bool unlockRequired)
		{
			foreach (SB_Button btn in GetComponentsInChildren<SB_Button>(true))
			{
				int level = int.Parse(btn.name.Substring(5, btn.name.IndexOf('_') - 5));
				btn.isActive = level <= skillLevel + 1;
				if (unlockRequired && level == skillLevel + 1)
				{
					btn.PlayAnimation("Unlock", -1);
				}
			}
		}
	}
}
