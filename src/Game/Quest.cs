using UnityEngine;

namespace Game
{
	public class Quest : FlowChart
	{
	}
}
