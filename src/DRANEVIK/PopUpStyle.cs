namespace DRANEVIK
{
	/* Which button group of a pop-up is used: "OneButton" or "TwoButtons". */
	public enum PopUpStyle
	{
		OneButton,
		TwoButtons
	}
}
