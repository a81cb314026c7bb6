namespace DRANEVIK
{
	/* The help tips a Help component can show. */
	public enum HelpTopics
	{
		ShownInitial,
		ShownWardrobe,
		ShownInteraction,
		ShownMessaging,
		ShownChin
	}
}
