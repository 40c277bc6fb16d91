/*
 * A line of chatter (a bark) shown over the character who says it, for as long as its chatter
 * plays. Kill ends it, at once or after fading.
 */
using Onyx;
using TMPro;
using UnityEngine;

namespace Game.UI
{
	public class UIBarkString : OnyxBehavior
	{
		public TMP_Text Label;

		public ChatterPlayer Chatter { get; private set; }
		public bool Killed { get; private set; }

		public void Set(ChatterPlayer chatter)
		{
			Chatter = chatter;
			Killed = false;
			if (Label == null)
				Label = GetComponentInChildren<TMP_Text>(true);
			Chatter chatterFile = chatter.CurrentFlowChart as Chatter;
			if (Label != null && chatterFile != null)
				Label.text = chatterFile.GetNodeText(chatter, chatterFile.GetActiveNode(chatter));
			gameObject.SetActive(true);
		}

		public GameObject GetSpeaker()
		{
			return Chatter != null ? Chatter.OwnerObject : null;
		}

		public void Kill(bool immediate)
		{
			Killed = true;
			Chatter = null;
			gameObject.SetActive(false);
			if (UIBarkstringManager.Instance)
				UIBarkstringManager.Instance.Remove(this);
		}
	}
}
