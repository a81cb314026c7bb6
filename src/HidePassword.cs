/*
 * Switches this object's UIInput to password mode, masking typed characters.
 */
using UnityEngine;

public class HidePassword : MonoBehaviour 
{
	public void StarOutPassword( )
	{
		this.gameObject.GetComponent<UIInput>().inputType = UIInput.InputType.Password;
	}

}
