using UnityEngine;
using ValnoNor.Base;

namespace ValnoNor.Controls
{
	/// <summary>
	/// Collects what is typed; a backspace deletes the last letter.
	/// </summary>
	public class SB_Keyboard : SB_Base
	{
		private string _text = string.Empty;

		private void Update()
		{
			foreach (char c in Input.inputString)
			{
				if (c == '\b')
				{
					if (_text.Length > 0)
					{
						_text = _text.Substring(0, _text.Length - 1);
					}
				}
				else if (c != '\n' && c != '\r')
				{
					_text += c;
				}
			}
		}

		public string GetString()
		{
			return _text;
		}

		public void HideKeyboard()
		{
			gameObject.SetActive(false);
		}
	}
}
