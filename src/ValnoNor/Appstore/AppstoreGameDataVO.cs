namespace ValnoNor.Appstore
{
	/// <summary>
	/// A game in an app store: its store id, its name there and the affiliate token of links to it.
	/// </summary>
	public class AppstoreGameDataVO
	{
		public int appId;
		public string appName;
		public string affiliateToken;

		public AppstoreGameDataVO(int appId, string appName, string affiliateToken)
		{
			this.appId = appId;
			this.appName = appName;
			this.affiliateToken = affiliateToken;
		}
	}
}
