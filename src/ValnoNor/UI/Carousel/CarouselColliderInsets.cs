namespace ValnoNor.UI.Carousel
{
	/// <summary>
	/// How far a carousel's collider stays in from each screen edge.
	/// </summary>
	[System.Serializable]
	public struct CarouselColliderInsets
	{
		public float left;
		public float right;
		public float top;
		public float bottom;
	}
}
