using System;
using System.Collections;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// Builds an avatar from a cast file. The file's first line names its Sex (Boy or Girl); the avatar
/// is a copy of that sex's rig with Model on its root, the body Animator on child 0, and the face
/// Animator and DranevikMouthAnimator on child 1.
/// </summary>
public class ModelLoader : MonoBehaviour {

	public GameObject boyRig;
	public GameObject girlRig;

	/// <summary>
	/// done gets the Model a later frame, or null when data is no cast file.
	/// </summary>
	public void ImportAsync(GameObject root, byte[] data, Action<Model> done, bool isPreset) {
		StartCoroutine(Import(root, ReadSex(data), done, isPreset));
	}

	Sex ReadSex(byte[] data) {
		if(data == null) {
			return Sex.Error;
		}
		string firstLine = new StringReader(Encoding.UTF8.GetString(data)).ReadLine();
		switch(firstLine == null ? string.Empty : firstLine.Trim()) {
		case "Boy":
			return Sex.Boy;
		case "Girl":
			return Sex.Girl;
		default:
			return Sex.Error;
		}
	}

	IEnumerator Import(GameObject root, Sex sex, Action<Model> done, bool isPreset) {
		yield return null;
		if(sex == Sex.Error) {
			Debug.LogError("Not a cast file");
			done(null);
			yield break;
		}
		GameObject avatar = Instantiate(sex == Sex.Girl ? girlRig : boyRig) as GameObject;
		avatar.name = (isPreset ? "Preset" : "Custom") + sex;
		avatar.transform.parent = root.transform;
		avatar.transform.localPosition = Vector3.zero;
		avatar.transform.localRotation = Quaternion.identity;
		avatar.transform.localScale = Vector3.one;

		Model model = avatar.AddComponent<Model>();
		model.sex = sex;
		avatar.transform.GetChild(0).gameObject.AddComponent<Animator>();
		avatar.transform.GetChild(1).gameObject.AddComponent<Animator>();
		avatar.transform.GetChild(1).gameObject.AddComponent<DranevikMouthAnimator>();

		// Handed over a frame later, as an import spans frames; the spinner shows meanwhile.
		yield return null;
		done(model);
	}
}
