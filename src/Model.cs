/*
 * A component on a loaded character; Awake makes the newest one the static Instance. sex accepts
 * one assignment while it is still Sex.Error, and the animators come from child order: animator
 * from child 0, face and mouth from child 1.
 */
using UnityEngine;


public class Model : MonoBehaviour
{
	private static Model model = null;
	public static Model Instance
	{
		get
		{
			return model;
		}
	}
	public Texture2D backgroundTexture;
	
	private Sex _sex;
	public Sex sex
	{
		get {return _sex;}
		set 
		{
			if(_sex == Sex.Error)
				_sex = value;
			else Debug.LogError("Logic error");
		}
	}
	public Animator animator
	{
		get
		{
			return transform.GetChild(0).GetComponent<Animator>();
		}
	}
	public Animator faceAnimator
	{
		get
		{
			return transform.GetChild(1).GetComponent<Animator>();
		}
	}
	public DranevikMouthAnimator mouthAnimator
	{
		get
		{
			return transform.GetChild(1).GetComponent<DranevikMouthAnimator>();
		}
	}

	void Awake()
	{
		model = this;
	}
}
