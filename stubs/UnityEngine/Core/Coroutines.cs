// Stand-in for UnityEngine's yield instructions: YieldInstruction, Coroutine, WaitForSeconds,
// WaitForEndOfFrame, CustomYieldInstruction and AsyncOperation (done on the frame after it was made).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator root;
		internal string method;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done, atEndOfFrame;
		internal int readyFrame;
		internal Func<bool> until;

		internal Coroutine()
		{
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public abstract class CustomYieldInstruction
	{
		public abstract bool keepWaiting { get; }
	}

	public class AsyncOperation : YieldInstruction
	{
		internal readonly int doneFrame = Time.frameCount + 1;

		public virtual bool isDone
		{
			get { return Time.frameCount >= doneFrame; }
		}

		public virtual float progress
		{
			// Only 0 or 1 here; Unity reports the values in between while the operation runs.
			get { return isDone ? 1f : 0f; }
		}
	}
}
