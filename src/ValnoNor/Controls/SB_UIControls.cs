using System.Collections.Generic;
using UnityEngine;
using ValnoNor.Base;

namespace ValnoNor.Controls
{
	/// <summary>
	/// The footer of a scene: a row of controls, of which each scene shows the ones it uses.
	/// </summary>
	public class SB_UIControls : SB_Base
	{
		public void ShowButtons(List<string> names)
		{
			for (int i = 0; i < transform.childCount; i++)
			{
				GameObject child = transform.GetChild(i).gameObject;
				child.SetActive(names.Contains(child.name));
			}
		}

		public void ButtonsEnabled(bool val)
		{
			foreach (SB_Button btn in GetComponentsInChildren<SB_Button>(true))
			{
				btn.isActive = val;
			}
		}
	}
}
