namespace ValnoNor.Sound
{
	/// <summary>
	/// Folders of voice lines, under SB_Globals.VO_PATH.
	/// </summary>
	public class SB_Audio
	{
		public const string VO_ZALVITIX = "Zalvitix/";
	}
}
