using ValnoNor.Games.Common.VO;

namespace ValnoNor.User
{
	/// <summary>
	/// A player: a name and one record for each game in the config.
	/// </summary>
	public class SB_ProfileVO
	{
		public int id;
		public string name = string.Empty;
		public GameDataVO[] gameData;
	}
}
