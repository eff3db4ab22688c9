// Stand-in for UnityEngine's Animator: records the parameters and the state last played (no controller runs).
// The current state starts as "Idle" (tagged "Idle"), the entry state of the project's characters.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		internal string stateTag;

		public bool IsTag(string tag) { return tag == stateTag; }
		public float normalizedTime { get; internal set; }
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		string stateTag = "Idle";
		float stateStart;

		public float speed { get; set; } = 1f;

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			stateTag = "";
			stateStart = Time.time;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo { stateTag = stateTag, normalizedTime = (Time.time - stateStart) * speed };
		}

		public void SetTrigger(string name) { }
		public void SetFloat(string name, float value) { parameters[name] = value; }
		public float GetFloat(string name) { object v; return parameters.TryGetValue(name, out v) && v is float f ? f : 0f; }
	}
}
