using UnityEngine;

namespace Game
{
	public class FlowChart
	{
	}
}
