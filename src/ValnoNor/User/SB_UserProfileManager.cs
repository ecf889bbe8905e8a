/*
 * Stores each profile in PlayerPrefs as one XML string under "profile_" plus its id, built from
 * each game's ToXML, and reads it back through ReadGame. A profile with no saved string is built
 * from the config's game list with default progress, and is not stored until SaveProfileData is
 * called. CurrentProfile loads profile 1 on its first read.
 */
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using UnityEngine;
using ValnoNor.Data;
using ValnoNor.Games.Common.VO;

namespace ValnoNor.User
{
	/// <summary>
	/// Keeps the profiles in the player prefs, so progress is found again in the next run.
	/// </summary>
	public class SB_UserProfileManager
	{
		private const string PREFS_KEY = "profile_";

		public static readonly SB_UserProfileManager instance = new SB_UserProfileManager();

		private SB_ProfileVO _currentProfile;

		/// <summary>
		/// Profile 1 until another is set.
		/// </summary>
		public SB_ProfileVO CurrentProfile
		{
			get
			{
				if (_currentProfile == null)
				{
					_currentProfile = GetProfileVO(1);
				}
				return _currentProfile;
			}
			set { _currentProfile = value; }
		}

		/// <summary>
		/// The saved profile, or a new one with a record for each config game; user content reads back as strings.
		/// </summary>
		public SB_ProfileVO GetProfileVO(int id)
		{
			string saved = PlayerPrefs.GetString(PREFS_KEY + id, string.Empty);
			if (saved.Length == 0)
			{
				return NewProfile(id);
			}

			XElement profile = XElement.Parse(saved);
			SB_ProfileVO vo = new SB_ProfileVO();
			vo.id = id;
			vo.name = (string)profile.Attribute("name");
			// Games come back in their saved order; a game added to the config after the save is
			// not added here.
			vo.gameData = profile.Elements("game").Select(ReadGame).ToArray();
			return vo;
		}

		public void SaveProfileData(SB_ProfileVO profile)
		{
			XElement element = new XElement("profile", new XAttribute("id", profile.id), new XAttribute("name", profile.name ?? string.Empty));
			foreach (GameDataVO game in profile.gameData)
			{
				element.Add(XElement.Parse(game.ToXML()));
			}
			PlayerPrefs.SetString(PREFS_KEY + profile.id, element.ToString(SaveOptions.DisableFormatting));
			// Save writes to disk now instead of waiting for the application to quit.
			PlayerPrefs.Save();
		}

		private SB_ProfileVO NewProfile(int id)
		{
			SB_ProfileVO vo = new SB_ProfileVO();
			vo.id = id;
			XmlNodeList games = SB_Globals.CONFIG_XML.SelectNodes("config/games/game");
			vo.gameData = new GameDataVO[games.Count];
			for (int i = 0; i < games.Count; i++)
			{
				vo.gameData[i] = new GameDataVO();
				// Each config game needs id and name attributes. A missing attribute throws
				// NullReferenceException, and an id that is not a number throws FormatException.
				vo.gameData[i].id = int.Parse(games[i].Attributes.GetNamedItem("id").Value);
				vo.gameData[i].name = games[i].Attributes.GetNamedItem("name").Value;
			}
			return vo;
		}

		private static GameDataVO ReadGame(XElement game)
		{
			GameDataVO vo = new GameDataVO();
			vo.id = (int)game.Attribute("id");
			vo.name = (string)game.Attribute("name");
			// These explicit casts throw on a missing attribute, so every attribute that ToXML
			// writes must be present.
			vo.skillLevel = (int)game.Attribute("skillLevel");
			vo.hasBeenPlayed = (bool)game.Attribute("hasBeenPlayed");
			vo.unlockRequired = (bool)game.Attribute("unlockRequired");
			vo.sessionSecsPlayed = (int)game.Attribute("sessionSecsPlayed");
			vo.totalSecsPlayed = (int)game.Attribute("totalSecsPlayed");
			vo.numberOfPlays = (int)game.Attribute("numberOfPlays");
			if (game.Elements("content").Any())
			{
				vo.userContent = new KeyValueObject();
				foreach (XElement content in game.Elements("content"))
				{
					// Value gives the element's text, so a stored 120 comes back as the string
					// "120", not as an int.
					vo.userContent.SetKeyValue((string)content.Attribute("key"), content.Value);
				}
			}
			return vo;
		}
	}
}
