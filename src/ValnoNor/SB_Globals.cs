namespace ValnoNor
{
	/// <summary>
	/// Values shared across the game: popup ids, the game order, the store build and the parsed config.
	/// </summary>
	public class SB_Globals
	{
		public const int POPUP_MENU = 1;
		public const int POPUP_GAME_PAUSED = 2;
		public const int POPUP_GATING = 3;
		public const int POPUP_HELP = 4;

		public const string VO_PATH = "Localised/VO/";
		public const string PROFILE_SELECTION = "ProfileSelection";
		public const string PROFILE_PIC = "ProfilePic";
		public const string ID_ATTRIBUTE = "id";

		/// <summary>-1 means no level is handed to the next scene.</summary>
		public static int GAME_LEVEL = -1;

		public static string[] GAME_ORDER = { "MainGame" };
		public static int[] GAME_ORDER_IDS = { 0 };

		/// <summary>1 is Google Play, any other store id is Amazon, and -1 means no store.</summary>
		public static int PLATFORM_ID = 1;
		public static int PROMO_TYPE = 1;
		public static bool TEST_MODE = false;

		private static SB_ConfigXML _config;

		public static SB_ConfigXML CONFIG_XML
		{
			get
			{
				if (_config == null)
				{
					_config = new SB_ConfigXML("Config");
				}
				return _config;
			}
		}
	}
}
