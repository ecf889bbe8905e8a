using System.Xml.Linq;
using ValnoNor.Data;

namespace ValnoNor.Games.Common.VO
{
	/// <summary>
	/// A profile's record of one game: stickers won (skillLevel), whether it was played, play time and the
	/// game's own content, such as its highscore.
	/// </summary>
	public class GameDataVO
	{
		public int id;
		public string name = string.Empty;
		public int skillLevel;
		public bool hasBeenPlayed;
		public bool unlockRequired;
		public KeyValueObject userContent;
		public int sessionSecsPlayed;
		public int totalSecsPlayed;
		public int numberOfPlays;

		public string ToXML()
		{
			XElement game = new XElement("game",
				new XAttribute("id", id),
				new XAttribute("name", name),
				new XAttribute("skillLevel", skillLevel),
				new XAttribute("hasBeenPlayed", hasBeenPlayed),
				new XAttribute("unlockRequired", unlockRequired),
				new XAttribute("sessionSecsPlayed", sessionSecsPlayed),
				new XAttribute("totalSecsPlayed", totalSecsPlayed),
				new XAttribute("numberOfPlays", numberOfPlays));
			if (userContent != null)
			{
				foreach (string key in userContent.keys)
				{
					game.Add(new XElement("content", new XAttribute("key", key), userContent.GetValue(key)));
				}
			}
			return game.ToString(SaveOptions.DisableFormatting);
		}

		public override string ToString()
		{
			return ToXML();
		}
	}
}
