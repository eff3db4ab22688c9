// Stand-in for UnityEngine's Animator: records the parameters and the state last played (no controller runs).
// The current state starts as "Idle" (tagged "Idle"), the entry state of the project's characters.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		internal string state, stateTag;

		public bool IsName(string name) { return name == state; }
		public bool IsTag(string tag) { return tag == stateTag; }
		public float normalizedTime { get; internal set; }
		public float length { get { return 1f; } }
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		readonly HashSet<string> triggers = new HashSet<string>();
		string state = "Idle", stateTag = "Idle";
		float stateStart;

		public float speed { get; set; } = 1f;

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			state = stateName;
			stateTag = "";
			stateStart = Time.time;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo { state = state, stateTag = stateTag, normalizedTime = (Time.time - stateStart) * speed };
		}

		public void SetTrigger(string name) { triggers.Add(name); }
		public void ResetTrigger(string name) { triggers.Remove(name); }
		public bool IsTriggerSet(string name) { return triggers.Contains(name); }
		public void SetBool(string name, bool value) { parameters[name] = value; }
		public bool GetBool(string name) { object v; return parameters.TryGetValue(name, out v) && v is bool b && b; }
		public void SetInteger(string name, int value) { parameters[name] = value; }
		public int GetInteger(string name) { object v; return parameters.TryGetValue(name, out v) && v is int i ? i : 0; }
		public void SetFloat(string name, float value) { parameters[name] = value; }
		public float GetFloat(string name) { object v; return parameters.TryGetValue(name, out v) && v is float f ? f : 0f; }
	}
}
