/*
 * A CustomButton whose press feedback swaps the label colour with onHoldColour.
 */
namespace DRANEVIK
{
	using UnityEngine;
	
	
	/* Modified message box text button.
	 */
	public class CustomTextButton : CustomButton
	{
		public UILabel label;
		
		protected override void PressedAnimation()
		{
			Color tempCol = label.color;
			label.color = onHoldColour;
			onHoldColour = tempCol;
		}
	}
}
