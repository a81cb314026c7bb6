/*
 * Lets the player pick a bundled character: each button's release callback gets its index as Data,
 * and that entry of IOSCast is loaded asynchronously under rootObject. The choice is saved as
 * "Ios" plus the index and restored in Start. ModelLoadFinished hands the model to
 * dranevikSelector, or retries with entry 0 when loading fails.
 */
using UnityEngine;
using GameAnalyticsSDK;

public class IOSCastMenu : MonoBehaviour {

	public TextAsset[] IOSCast;
	public GameObject[] IOSCastButtons;

	public DranevikSelector dranevikSelector;

	public ModelLoader modelLoader;

	public GameObject rootObject;
	// Use this for initialization
	void Start () {
		int index = 0;
		foreach(GameObject button in IOSCastButtons){
			DRANEVIK.CustomScrollButton tempButton = button.GetComponent<DRANEVIK.CustomScrollButton>();
			tempButton.PressReleasedCallBack = ChooseDefaultDranevikCB;
			tempButton.Index = index;
			tempButton.Data = index.ToString();
			index++;
		}
		string dranevikString = PlayerPrefs.GetString("SelectedDranevik", "Ios0");
		// A saved "Ios2" reloads entry 2; other prefixes load nothing here.
		if(dranevikString.Substring(0,3) == "Ios")
		{
			string numString = dranevikString.Substring(3);
			ChooseDefaultDranevikCB(int.Parse(numString), numString);
		}
	}
	
	public void ChooseDefaultDranevikCB(int i, string data)
	{
		DRANEVIK.SingletonComponent<DRANEVIK.UIManager>.Instance.Busy = true;
		DranevikSelector.DestroyOldModel();
		DranevikSelector.model = null;
		modelLoader.ImportAsync(rootObject, IOSCast[int.Parse(data)].bytes, ModelLoadFinished, true);
		
		GameAnalytics.NewDesignEvent("DranevikScreen:ChooseDranevik:Ios" + data);

		DranevikSelector.dranevikSelectedString = data;
		PlayerPrefs.SetString("SelectedDranevik", "Ios" + data);
	}

	void ModelLoadFinished(Model _model)
	{
		if (_model == null)
		{
			Debug.LogError("Tried to load null model.");
			ChooseDefaultDranevikCB(0, "0");
			return;
		}
		DranevikSelector.model = _model;
		dranevikSelector.SetDranevik();
	}
}
