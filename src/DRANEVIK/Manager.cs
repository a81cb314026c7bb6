namespace DRANEVIK
{
	using UnityEngine;


	/* Gives the UI components the managers they share.
	 */
	public class Manager : SingletonComponent<Manager>
	{
		public UIManager uiMan
		{
			get
			{
				return SingletonComponent<UIManager>.Instance;
			}
		}

		public AudioManager audioMan
		{
			get
			{
				return SingletonComponent<AudioManager>.Instance;
			}
		}
	}
}
