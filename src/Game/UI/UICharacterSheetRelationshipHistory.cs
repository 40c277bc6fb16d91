/*
 * Lays out a companion's relationship history as a flat list of cloned lines. A bold area header
 * is inserted whenever the map changes between consecutive entries.
 */
using Game.GameData;
using Onyx;
using System.Collections.Generic;
namespace Game.UI
{
    public class UICharacterSheetRelationshipHistory : UIPopulator
	{
		public void SetHistory(List<RelationshipHistoryNode> history)
		{
			ClearHistory();

			if (history == null || history.Count == 0)
			{
				return;
			}

			// Headers and event rows share this running clone index, so they interleave in display
			// order.
			int cloneIdx = 0;
			MapGameData lastMap = null;

			for (int i = 0; i < history.Count; ++i)
			{

				// Only consecutive entries are grouped, so maps A, A, B, A produce headers A, B,
				// A.
				if (lastMap == null || lastMap != history[i].Map)
				{
					UICharacterSheetRelationshipHistoryLine header = ActivateClone(cloneIdx++).GetComponent<UICharacterSheetRelationshipHistoryLine>();
					header.Init(history[i], true);

					lastMap = history[i].Map;
				}


				UICharacterSheetRelationshipHistoryLine node = ActivateClone(cloneIdx++).GetComponent<UICharacterSheetRelationshipHistoryLine>();
				node.Init(history[i], false);
			}
		}

		public void ClearHistory()
		{
			Populate(0);
		}
	}
}
