namespace DRANEVIK
{
	/* The kinds of bar a SideMenu stacks; each value indexes SideMenu.BarPrefabs, so that list
	 * follows this order.
	 */
	public enum eBarType
	{
		Heading,
		Item
	}
}
