using UnityEngine;

namespace Game
{
	public class FlowChartPlayer
	{
	}
}
