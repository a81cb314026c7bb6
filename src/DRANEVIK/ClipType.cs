namespace DRANEVIK
{
	/* The UI sounds AudioManager plays; each indexes AudioManager.Clips. */
	public enum ClipType
	{
		ButtonPress,
		ButtonSwipeItem,
		MenuSlideIn,
		MenuSlideOut
	}
}
