using UnityEngine;

namespace Game
{
	public class Conversation : FlowChart
	{
	}
}
