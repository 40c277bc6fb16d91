/*
 * Anything the inspect window can show: its stat block, type line, flavour text and window size.
 */
using UnityEngine;

namespace Game
{
	public interface IInspectable : IDisplayName
	{
		string GetStatBlock(GameObject owner);
		string GetTypeBlock();
		string GetFlavorText();
		StringEffects GetStatBlockEffects(StringEffects stringEffects, GameObject owner);
		InspectWindowType GetInspectWindowType();
	}
}
