using UnityEngine;

namespace Game
{
	public class ScopedProfiler
	{
		public ScopedProfiler(string label)
		{
#if UNITY_EDITOR
			Profiler.BeginSample(label);
#endif
		}

		~ScopedProfiler()
		{
#if UNITY_EDITOR
			Profiler.EndSample();
#endif
		}
	}
}
