// Stand-in for the Unity engine: coroutines and the yield instructions. A coroutine runs at once up to its first
// yield; then `yield return null` (or any other value) resumes it next frame after Update, WaitForSeconds once
// that much game (scaled) time has passed, WaitForEndOfFrame at the end of the frame, a Coroutine or nested
// IEnumerator when that one has finished, an AsyncOperation once it is done. Deactivating or destroying the
// owner stops its coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class YieldInstruction
	{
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

	public sealed class Coroutine : YieldInstruction
	{
		internal enum Wait { Frame, Seconds, EndOfFrame, Child, Operation }

		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal bool done;
		internal Wait wait;
		internal int frame;            // the frame it last yielded in
		internal double until;         // Seconds: game time to resume at
		internal Coroutine child;
		internal AsyncOperation operation;
		/// <summary>
		/// Any number of coroutines may wait for one Coroutine here; Unity allows only one and logs
		/// an error for another that yields the same Coroutine.
		/// </summary>
		internal readonly List<Coroutine> waiters = new List<Coroutine>();

		internal Coroutine()
		{
		}
	}

	internal static class Coroutines
	{
		static readonly List<Coroutine> running = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null)
				return null;
			if (owner.destroyed || owner.go == null || !owner.go.activeInHierarchy || owner.go.IsAsset)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			running.Add(co);
			Advance(co);
			return co;
		}

		static void Advance(Coroutine co)
		{
			while (!co.done)
			{
				bool more;
				try
				{
					more = co.routine.MoveNext();
				}
				catch (Exception e)
				{
					Engine.Report(e);
					more = false;
				}
				if (co.done)
					return;
				if (!more)
				{
					Finish(co);
					return;
				}
				co.frame = Time.frameCount;
				switch (co.routine.Current)
				{
					case WaitForSeconds w:
						co.wait = Coroutine.Wait.Seconds;
						co.until = Time.exactTime + w.seconds;
						return;
					case WaitForEndOfFrame _:
						co.wait = Coroutine.Wait.EndOfFrame;
						return;
					case Coroutine c:
						if (c.done)
							continue;
						WaitFor(co, c);
						return;
					case IEnumerator nested:
						Coroutine child = Start(co.owner, nested, null);
						if (child == null || child.done)
							continue;
						WaitFor(co, child);
						return;
					case AsyncOperation op:
						if (op.isDone)
							continue;
						co.wait = Coroutine.Wait.Operation;
						co.operation = op;
						return;
					default:
						co.wait = Coroutine.Wait.Frame;
						return;
				}
			}
		}

		static void WaitFor(Coroutine co, Coroutine child)
		{
			co.wait = Coroutine.Wait.Child;
			co.child = child;
			child.waiters.Add(co);
		}

		// A finished coroutine resumes the ones waiting for it at once.
		static void Finish(Coroutine co)
		{
			co.done = true;
			running.Remove(co);
			foreach (Coroutine waiter in co.waiters)
			{
				if (!waiter.done && waiter.wait == Coroutine.Wait.Child && waiter.child == co)
				{
					if (OwnerActive(waiter))
						Advance(waiter);
					else
						Stop(c => c == waiter);
				}
			}
		}

		static bool OwnerActive(Coroutine co)
		{
			return !co.owner.destroyed && co.owner.go.activeInHierarchy;
		}

		// After Update: resumes the coroutines (that yielded before this frame) whose wait is over.
		internal static void RunFrame()
		{
			foreach (Coroutine co in running.ToArray())
			{
				if (co.done || co.frame >= Time.frameCount)
					continue;
				bool ready = co.wait switch
				{
					Coroutine.Wait.Frame => true,
					Coroutine.Wait.Seconds => Time.exactTime >= co.until,
					Coroutine.Wait.Operation => co.operation.isDone,
					_ => false
				};
				if (ready)
					Advance(co);
			}
		}

		internal static void RunEndOfFrame()
		{
			foreach (Coroutine co in running.Where(c => c.wait == Coroutine.Wait.EndOfFrame).ToArray())
			{
				if (!co.done && co.wait == Coroutine.Wait.EndOfFrame)
					Advance(co);
			}
		}

		internal static void Stop(Func<Coroutine, bool> which)
		{
			foreach (Coroutine co in running.Where(which).ToArray())
			{
				co.done = true;
				running.Remove(co);
			}
		}

		internal static void Clear()
		{
			foreach (Coroutine co in running)
				co.done = true;
			running.Clear();
		}
	}
}
