namespace DRANEVIK
{
	using UnityEngine;


	/* Called by a CustomButton with its object and its Data string. */
	public delegate void CustomButtonCB(GameObject obj, string data);
}
