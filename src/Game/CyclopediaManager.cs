/*
 * A scene component that publishes itself through a static Instance and serves glossary game data.
 * Every glossary entry is loaded once into a static cache, and the children of an entry are found
 * by filtering that cache on the parent.
 */
using Game.GameData;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game
{
	public class CyclopediaManager : MonoBehaviour
	{
		public CyclopediaEntryList EntryList;

		public static CyclopediaManager Instance { get; private set; }

		private void Awake()
		{
			Instance = this;
		}

		private void OnDestroy()
		{
			// Clears Instance only while it still points here, so a newer manager's Awake is not
			// undone.
			if (Instance == this)
			{
				Instance = null;
			}
			ComponentUtils.NullOutObjectReferences(this);
		}

		public IEnumerable<GlossaryEntryGameData> GetChildren(GlossaryEntryGameData parent)
		{
			// Scans the whole cache on each call.
			return GetAllEntries().Where((GlossaryEntryGameData entry) => entry.ParentObject == parent);
		}

		public static IEnumerable<GlossaryEntryGameData> GetAllEntries()
		{
			// The list is filled only on the first call and is never cleared, so later calls and
			// later managers reuse the same data.
			if (s_allGlossaryEntries == null)
			{
				s_allGlossaryEntries = new List<GlossaryEntryGameData>();
				ResourceManager.GetGameDataObjects(s_allGlossaryEntries);
			}
			return s_allGlossaryEntries;
		}

		private static List<GlossaryEntryGameData> s_allGlossaryEntries;
	}
}
