// Stand-in for the Unity engine (UnityEngine): MonoBehaviour, coroutines and yield instructions, Invoke. Real.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		internal bool done;
		internal int doneFrame = int.MaxValue;

		public bool isDone { get { return done || Time.frameCount >= doneFrame; } }

		internal static AsyncOperation DoneNow() { return new AsyncOperation { done = true }; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal enum Wait { NextFrame, Seconds, FixedUpdate, Until, Child }

		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal bool done;
		internal Wait wait;
		internal int stepFrame, stepFixed;
		internal double until;
		internal Func<bool> condition;
		internal Coroutine child;
		internal List<Coroutine> waiters;

		internal Coroutine() { }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, enabledCalled;

		public Coroutine StartCoroutine(IEnumerator routine) { return StartCoroutineCore(routine, null); }

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo mi = EngineCore.FindMethod(GetType(), methodName, value, true);
			if (mi == null || !typeof(IEnumerator).IsAssignableFrom(mi.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			IEnumerator routine;
			try { routine = (IEnumerator)EngineCore.Call(this, mi, value); }
			catch (Exception e) { Debug.LogException(e); return null; }
			return StartCoroutineCore(routine, methodName);
		}

		Coroutine StartCoroutineCore(IEnumerator routine, string methodName)
		{
			if (routine == null)
			{
				Debug.LogError("StartCoroutine: routine is null");
				return null;
			}
			if (destroyed || (object)_go == null || !_go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { owner = this, routine = routine, methodName = methodName };
			EngineCore.coroutines.Add(co);
			EngineCore.Step(co);
			return co;
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine co in EngineCore.coroutines.ToArray())
				if (ReferenceEquals(co.owner, this) && co.methodName == methodName) EngineCore.StopCo(co);
		}

		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine co in EngineCore.coroutines.ToArray())
				if (ReferenceEquals(co.owner, this) && ReferenceEquals(co.routine, routine)) EngineCore.StopCo(co);
		}

		public void StopAllCoroutines() { EngineCore.StopCoroutinesOf(this); }

		public void Invoke(string methodName, float time) { EngineCore.AddInvoke(this, methodName, time); }

		public void CancelInvoke(string methodName) { EngineCore.invokes.RemoveAll(i => ReferenceEquals(i.owner, this) && i.method == methodName); }
	}
}
