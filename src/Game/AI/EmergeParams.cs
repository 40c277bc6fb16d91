using Game.GameData;
using Onyx;

using UnityEngine;

namespace Game.AI
{
	/// <summary>
	/// This class serves as a holder for data and AI functions that are needed for when AI emerges.
	/// </summary>
	public class EmergeParams : AIParams
	{
		public int AnimVariation;

		// Constructor/destructor
		public EmergeParams()
		{
			AnimVariation = 0;
		}

		public override void Reset()
		{
			AnimVariation = 0;
			base.Reset();
		}

		public override string GetDebugText()
		{
			return "Emerge (Variation " + AnimVariation + ")";
		}
	}
}
