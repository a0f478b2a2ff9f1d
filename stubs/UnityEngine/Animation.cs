// Stand-in for Unity's animation types (Animator, controllers, state info, legacy Animation, clips and
// curves). No clips are sampled: the Animator keeps the parameters set on it and the state last played,
// whose normalized time runs on the engine clock at one second per loop times the speed.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Playables;

namespace UnityEngine
{
	public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

	public enum AnimatorCullingMode { AlwaysAnimate }

	public class AnimatorControllerParameter
	{
		internal string name;
		public int nameHash { get { return Animator.StringToHash(name); } }
		public AnimatorControllerParameterType type { get; set; }
		public float defaultFloat { get; set; }
		public int defaultInt { get; set; }
		public bool defaultBool { get; set; }
	}

	public struct AnimatorStateInfo
	{
		internal int hash;
		internal float time;

		public int shortNameHash { get { return hash; } }
		public int fullPathHash { get { return hash; } }
		public float normalizedTime { get { return time; } }
		/// <summary>
		/// Always false in this stub; Unity reports whether the state's motion loops.
		/// </summary>
		public bool loop { get { return false; } }
	}

	public class AnimationClip : Object
	{
		public float length { get; set; }
	}

	public class RuntimeAnimatorController : Object
	{
		public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
	}

	public class AnimatorOverrideController : RuntimeAnimatorController
	{
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
	}

	public class Animator : Behaviour
	{
		readonly List<AnimatorControllerParameter> parameters = new List<AnimatorControllerParameter>();
		readonly Dictionary<int, object> values = new Dictionary<int, object>();
		int stateHash;
		float stateTime;
		// A state runs from when the animator is made, as a default state plays from its enabling.
		float stateClock = Time.time;
		float m_Speed = 1f;

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }

		public AnimatorCullingMode cullingMode { get; set; }

		/// <summary>
		/// A new default graph on every read, unlike Unity, which returns the graph that drives
		/// this animator.
		/// </summary>
		public PlayableGraph playableGraph
		{
			get { return new PlayableGraph(); }
		}

		/// <summary>
		/// Any controller counts as one layer here; Unity gives the number of layers the controller
		/// defines.
		/// </summary>
		public int layerCount
		{
			get { return runtimeAnimatorController != null ? 1 : 0; }
		}

		public int parameterCount
		{
			get { return parameters.Count; }
		}

		public float speed
		{
			get { return m_Speed; }
			set { stateTime = CurrentTime(); stateClock = Time.time; m_Speed = value; }
		}

		// FNV-1a of the name: the same name always gives the same hash.
		public static int StringToHash(string name)
		{
			uint h = 2166136261;
			foreach (char c in name ?? "")
			{
				h ^= c;
				h *= 16777619;
			}
			return (int)h;
		}

		public AnimatorControllerParameter GetParameter(int index)
		{
			return parameters[index];
		}

		/// <summary>
		/// Always false in this stub, while Unity looks the state up in the controller.
		/// </summary>
		public bool HasState(int layerIndex, int stateID)
		{
			return false;
		}

		public void Play(string stateName, int layer = -1, float normalizedTime = 0f)
		{
			Play(StringToHash(stateName), layer, normalizedTime);
		}

		public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0f)
		{
			stateHash = stateNameHash;
			stateTime = float.IsInfinity(normalizedTime) ? 0f : normalizedTime;
			stateClock = Time.time;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo { hash = stateHash, time = CurrentTime() };
		}

		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo();
		}

		public bool IsInTransition(int layerIndex)
		{
			return false;
		}

		float CurrentTime()
		{
			return stateTime + (Time.time - stateClock) * m_Speed;
		}

		/// <summary>
		/// No transition consumes a trigger here, so it stays set, whereas Unity clears it when a
		/// transition uses it.
		/// </summary>
		public void SetTrigger(string name) { Set(name, AnimatorControllerParameterType.Trigger, true); }
		public void SetTrigger(int id) { Set(id, AnimatorControllerParameterType.Trigger, true); }
		public void SetBool(string name, bool value) { Set(name, AnimatorControllerParameterType.Bool, value); }
		public void SetBool(int id, bool value) { Set(id, AnimatorControllerParameterType.Bool, value); }
		public void SetFloat(string name, float value) { Set(name, AnimatorControllerParameterType.Float, value); }
		public void SetFloat(int id, float value) { Set(id, AnimatorControllerParameterType.Float, value); }
		public void SetInteger(string name, int value) { Set(name, AnimatorControllerParameterType.Int, value); }
		public void SetInteger(int id, int value) { Set(id, AnimatorControllerParameterType.Int, value); }
		public bool GetBool(string name) { return Get<bool>(StringToHash(name)); }
		public bool GetBool(int id) { return Get<bool>(id); }
		public float GetFloat(string name) { return Get<float>(StringToHash(name)); }
		public float GetFloat(int id) { return Get<float>(id); }
		public int GetInteger(string name) { return Get<int>(StringToHash(name)); }
		public int GetInteger(int id) { return Get<int>(id); }

		/// <summary>
		/// A name not seen before becomes a new parameter here; Unity keeps only the controller's
		/// parameters and warns about an unknown name.
		/// </summary>
		void Set(string name, AnimatorControllerParameterType type, object value)
		{
			int id = StringToHash(name);
			if (!values.ContainsKey(id))
				parameters.Add(new AnimatorControllerParameter { name = name, type = type });
			values[id] = value;
		}

		// A parameter set by hash alone has no name to list it under.
		void Set(int id, AnimatorControllerParameterType type, object value)
		{
			values[id] = value;
		}

		T Get<T>(int id)
		{
			object value;
			return values.TryGetValue(id, out value) && value is T ? (T)value : default(T);
		}
	}

	public abstract class StateMachineBehaviour : Object
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }

		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}

	public class AnimationState
	{
		public string name { get; set; }

		public float time { get; set; }

		public float length { get; set; }
	}

	// Legacy animation. Its clips and states come from the editor's data, so none are set up here.
	public class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> states = new List<AnimationState>();

		public bool IsPlaying(string name)
		{
			return enabled && states.Exists(s => s.name == name && s.time < s.length);
		}

		public IEnumerator GetEnumerator()
		{
			return states.GetEnumerator();
		}
	}

	// Cubic Hermite curve through its keys, held at the end values outside them.
	[Serializable]
	public class AnimationCurve
	{
		struct Keyframe
		{
			public float time, value, inTangent, outTangent;

			public Keyframe(float time, float value, float inTangent, float outTangent)
			{
				this.time = time;
				this.value = value;
				this.inTangent = inTangent;
				this.outTangent = outTangent;
			}
		}

		readonly Keyframe[] keys;

		public AnimationCurve()
		{
			keys = new Keyframe[0];
		}

		AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys;
		}

		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
		}

		public float Evaluate(float time)
		{
			if (keys.Length == 0)
				return 0f;
			if (time <= keys[0].time)
				return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
			{
				Keyframe a = keys[i - 1], b = keys[i];
				if (time > b.time)
					continue;
				float dt = b.time - a.time;
				if (dt <= 0f)
					return b.value;
				float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
				return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * dt * a.outTangent
					+ (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * dt * b.inTangent;
			}
			return keys[keys.Length - 1].value;
		}
	}
}
