namespace ValnoNor.Cam
{
	public class SB_GameCamera
	{
		/// <summary>
		/// The zoom the game's layout is measured at.
		/// </summary>
		public static float defaultZoom = 1f;
	}
}
