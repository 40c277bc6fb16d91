using UnityEngine;

namespace Game
{
	public class ScopedProfiler : System.IDisposable
	{
		public ScopedProfiler(string label)
		{
#if UNITY_EDITOR
			Profiler.BeginSample(label);
#endif
		}

		public void Dispose()
		{
#if UNITY_EDITOR
			Profiler.EndSample();
#endif
		}
	}
}
