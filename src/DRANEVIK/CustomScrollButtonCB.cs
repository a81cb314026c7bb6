namespace DRANEVIK
{
	/* Called by a CustomScrollButton with its Index and its Data string. */
	public delegate void CustomScrollButtonCB(int index, string data);
}
