// Stands in for UnityEngine animation (Animator, RuntimeAnimatorController, Animation, AnimationClip): nothing is animated;
// parameters, the state last played and the other values are kept.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationClip : Object
	{
		public float length;
		public float frameRate = 60f;
		public bool legacy;
	}

	public class RuntimeAnimatorController : Object
	{
		public AnimationClip[] animationClips = new AnimationClip[0];
	}

	public class Animator : Behaviour
	{
		public RuntimeAnimatorController runtimeAnimatorController;
		public float speed = 1f;
		public bool applyRootMotion;
		/// <summary>
		/// Any name is accepted and kept, and a getter returns the type's default when the name is
		/// missing or holds another type; Unity knows only the parameters its controller defines
		/// and warns on other names.
		/// </summary>
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

		public string playedState { get; private set; }
		public bool isInitialized { get { return isActiveAndEnabled; } }

		T Get<T>(string name) { object v; return parameters.TryGetValue(name, out v) && v is T ? (T)v : default(T); }

		public void SetTrigger(string name) { parameters[name] = true; }
		public void ResetTrigger(string name) { parameters[name] = false; }
		public void SetBool(string name, bool value) { parameters[name] = value; }
		public bool GetBool(string name) { return Get<bool>(name); }
		public void SetFloat(string name, float value) { parameters[name] = value; }
		public float GetFloat(string name) { return Get<float>(name); }
		public void SetInteger(string name, int value) { parameters[name] = value; }
		public int GetInteger(string name) { return Get<int>(name); }
		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { playedState = stateName; }
		public void Update(float deltaTime) { }
	}

	public class Animation : Behaviour
	{
		public AnimationClip clip;
		public bool playAutomatically = true;
		string playing;

		public bool isPlaying { get { return playing != null; } }
		public bool Play() { playing = clip != null ? clip.name : null; return playing != null; }
		public bool Play(string animation) { playing = animation; return true; }
		public bool IsPlaying(string name) { return playing == name; }
		public void Stop() { playing = null; }
	}
}
