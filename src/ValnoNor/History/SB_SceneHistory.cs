using System.Collections.Generic;

namespace ValnoNor.History
{
	/// <summary>
	/// The scenes left so far, the latest last.
	/// </summary>
	public class SB_SceneHistory
	{
		public const string PROFILE_SELECTION = SB_Globals.PROFILE_SELECTION;

		public static readonly SB_SceneHistory instance = new SB_SceneHistory();

		private readonly List<string> _items = new List<string>();

		public void Reset()
		{
			_items.Clear();
		}

		public void AddItem(string sceneName)
		{
			_items.Add(sceneName);
		}

		/// <summary>
		/// The scene left last, or null when there is none.
		/// </summary>
		public string GetPreviousItem(bool remove)
		{
			if (_items.Count == 0)
			{
				return null;
			}
			string item = _items[_items.Count - 1];
			if (remove)
			{
				_items.RemoveAt(_items.Count - 1);
			}
			return item;
		}
	}
}
