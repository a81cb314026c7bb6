// Stand-in for Unity's animation without a state machine: a controller lists its states (one per clip,
// named as the clip; the first is the default), its bool parameters and its layer count; an Animator
// holds the parameters' values and, per layer, the state playing and its progress.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationClip : Object
	{
		/// <summary>Seconds.</summary>
		public float length = 1f;
		/// <summary>Not in Unity (clips come from the build): a named clip for the start.</summary>
		public AnimationClip(string name, float length) { this.name = name; this.length = length; }
	}

	public class RuntimeAnimatorController : Object
	{
		internal readonly List<AnimationClip> clips = new List<AnimationClip>();
		internal readonly List<string> parameters = new List<string>();
		internal int layers = 1;

		internal RuntimeAnimatorController() { }
		/// <summary>Not in Unity (controllers come from the build): states by clip, bool parameters, layers.</summary>
		public RuntimeAnimatorController(string name, AnimationClip[] clips, string[] boolParameters, int layerCount = 1)
		{
			this.name = name;
			this.clips.AddRange(clips);
			parameters.AddRange(boolParameters);
			layers = layerCount;
		}

		/// <summary>The controller whose states, parameters and layers play.</summary>
		internal virtual RuntimeAnimatorController Source { get { return this; } }
		/// <summary>The clip the named state plays, overrides applied.</summary>
		internal virtual AnimationClip ClipOf(string state) { return clips.Find(c => c != null && c.name == state); }
	}

	/// <summary>Plays another controller's states with some clips replaced, by original clip name.</summary>
	public class AnimatorOverrideController : RuntimeAnimatorController
	{
		readonly Dictionary<string, AnimationClip> overrides = new Dictionary<string, AnimationClip>();
		public RuntimeAnimatorController runtimeAnimatorController;

		/// <summary>The clip that plays for the named original clip (set null: the original again).</summary>
		public AnimationClip this[string name]
		{
			get { AnimationClip c; return overrides.TryGetValue(name, out c) && c != null ? c : Source.ClipOf(name); }
			set { overrides[name] = value; }
		}
		internal override RuntimeAnimatorController Source { get { return runtimeAnimatorController == null ? new RuntimeAnimatorController() : runtimeAnimatorController.Source; } }
		internal override AnimationClip ClipOf(string state) { return Source.ClipOf(state) == null ? null : this[state]; }
	}

	public struct AnimatorStateInfo
	{
		public int nameHash { get; internal set; }
		/// <summary>Progress in clip lengths (1 = played once).</summary>
		public float normalizedTime { get; internal set; }
	}

	public class Animator : Behaviour
	{
		RuntimeAnimatorController mController;
		readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		string[] states = new string[0];
		float[] times = new float[0];

		static int StringToHash(string name)
		{
			int h = 17;
			foreach (char c in name) h = h * 31 + c;
			return h;
		}

		/// <summary>Setting it resets the parameters and puts every layer in the default state.</summary>
		public RuntimeAnimatorController runtimeAnimatorController
		{
			get { return mController; }
			set
			{
				mController = value;
				RuntimeAnimatorController src = value == null ? new RuntimeAnimatorController { layers = 0 } : value.Source;
				bools.Clear();
				foreach (string p in src.parameters) bools[p] = false;
				states = new string[src.layers];
				times = new float[src.layers];
				for (int i = 0; i < states.Length; i++) states[i] = src.clips.Count > 0 ? src.clips[0].name : "";
			}
		}

		public int layerCount { get { return states.Length; } }

		public void SetBool(string name, bool value)
		{
			if (bools.ContainsKey(name)) bools[name] = value;
			else Debug.LogWarning("Parameter '" + name + "' does not exist.");
		}
		public bool GetBool(string name) { bool v; return bools.TryGetValue(name, out v) && v; }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo { nameHash = StringToHash(states[layerIndex]), normalizedTime = times[layerIndex] };
		}

		/// <summary>Puts a layer (-1: every layer) in the state at that progress (-infinity: keeps the progress).</summary>
		public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			AnimationClip clip = mController == null ? null : mController.Source.clips.Find(c => c != null && StringToHash(c.name) == stateNameHash);
			if (clip == null) { Debug.LogWarning("Animator.Play: state could not be found"); return; }
			for (int i = 0; i < states.Length; i++)
				if (layer == -1 || layer == i)
				{
					states[i] = clip.name;
					if (!float.IsNegativeInfinity(normalizedTime)) times[i] = normalizedTime;
				}
		}

		/// <summary>Advances every layer by deltaTime seconds of the clip its state plays.</summary>
		public void Update(float deltaTime)
		{
			for (int i = 0; i < states.Length; i++)
			{
				AnimationClip clip = mController.ClipOf(states[i]);
				if (clip != null && clip.length > 0f) times[i] += deltaTime / clip.length;
			}
		}
	}
}
