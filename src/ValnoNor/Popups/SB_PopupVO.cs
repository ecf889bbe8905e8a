namespace ValnoNor.Popups
{
	/// <summary>
	/// What a popup is: its type, the prefab that shows it, its copy and any data it needs.
	/// </summary>
	public class SB_PopupVO
	{
		public const int TYPE_GATING = SB_Globals.POPUP_GATING;
		public const int TYPE_FACTSHEET = 9;
		public const int TYPE_PROMO = 11;

		public int popupType;
		public string prefabName;
		public string title;
		public string body;
		public object data;

		public SB_PopupVO(int popupType, string prefabName, string title, string body, object data)
		{
			this.popupType = popupType;
			this.prefabName = prefabName;
			this.title = title;
			this.body = body;
			this.data = data;
		}
	}
}
