/*
 * Shared main-game settings: resource paths for the help and difficulty-select prefabs, a static
 * scene config object left null until assigned, and the game IDs.
 */
using UnityEngine;
using ValnoNor.Data;

namespace ValnoNor.Games.MainGame
{
	public class GameConfig
	{
		public const string HELP_POPUP_RESOURCE_NAME										= "Games/MainGame/MainGame_GameHelp_Prefab";
		public const string DIFFICULTY_SELECT_RESOURCE_NAME									= "Games/MainGame/MainGame_DifficultySelect_Prefab";
		public static KeyValueObject USER_SCENE_CONFIG_OBJECT								= null;
		public static int[] GAME_IDS														= {0, 1, 2};

		
		public GameConfig ()
		{
		}
	}
}
