using Game.GameData;
using UnityEngine;

namespace Game.UI
{
	/// <summary>
	/// A receiver that receives a Topic Game Data selection.
	/// </summary>
	[ClassTooltip("Component that receives a DispositionGameData selection.")]
	public class UITopicGameDataSelector : UISelectAnObject<TopicGameData>
	{

	}
}
