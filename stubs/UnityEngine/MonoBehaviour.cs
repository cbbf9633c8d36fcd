// Stands in for UnityEngine.MonoBehaviour: Invoke and coroutines (the messages are called by EngineHost).
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		public bool useGUILayout = true;

		public static void print(object message) { Debug.Log(message); }

		public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, 0f); }

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			MethodInfo m = EngineHost.FindMethod(GetType(), methodName, false);
			if (m == null)
				Debug.LogError("Trying to Invoke method: " + GetType().Name + "." + methodName + " couldn't be called.");
			else
				EngineHost.invokes.Add(new EngineHost.Invocation { owner = this, method = m, due = Time.time + time, repeat = repeatRate });
		}

		public void CancelInvoke() { EngineHost.invokes.RemoveAll(i => i.owner == (object)this); }
		public void CancelInvoke(string methodName) { EngineHost.invokes.RemoveAll(i => i.owner == (object)this && i.method.Name == methodName); }
		public bool IsInvoking() { return EngineHost.invokes.Exists(i => i.owner == (object)this); }
		public bool IsInvoking(string methodName) { return EngineHost.invokes.Exists(i => i.owner == (object)this && i.method.Name == methodName); }

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (go == null || !go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { owner = this, routine = routine };
			EngineHost.coroutines.Add(c);
			EngineHost.Step(c);
			return c;
		}

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = EngineHost.FindMethod(GetType(), methodName, true);
			return m == null ? null : StartCoroutine((IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new[] { value } : null));
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null)
				EngineHost.StopCoroutines(c => c == routine);
		}

		/// <summary>
		/// Matches the routine on every behaviour, not only this one; Unity stops it only on the
		/// behaviour that started it.
		/// </summary>
		public void StopCoroutine(IEnumerator routine) { EngineHost.StopCoroutines(c => c.routine == routine); }
		public void StopCoroutine(string methodName) { EngineHost.StopCoroutines(c => c.owner == this && c.routine.GetType().Name.StartsWith("<" + methodName + ">")); }
		public void StopAllCoroutines() { EngineHost.StopCoroutines(c => c.owner == this); }
	}
}
