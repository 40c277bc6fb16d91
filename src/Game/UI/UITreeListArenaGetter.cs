/*
 * Keeps one arena trial row in step with its data: when the row's UITreeListItem gets new data,
 * this caches the encounter, greys the row out if the world map has already seen it, and shows or
 * hides the difficulty icon.
 */
#region Imports

using UnityEngine;

using Onyx;
using Game;
using Game.GameData;

#endregion
namespace Game.UI
{
	public class UITreeListArenaGetter : MonoBehaviour
	{
		#region Editor
		[Tooltip("Difficulty indicator")]
		[SerializeField] private UISprite DifficultyIndicator;


		#endregion
		#region Variables
		private UITreeListItem m_item;
		private WorldMapEncounterGameData m_encounter;
		#endregion
		#region Unity Callbacks
		void Awake()
		{
			m_item = GetComponent<UITreeListItem>();
			if(m_item)
			{
				m_item.OnDataChanged.Subscribe(OnItemDataChanged);
			}
		}

		void OnDestroy()
		{
			if(m_item)
			{
				m_item.OnDataChanged.Unsubscribe(OnItemDataChanged);
			}
		}
		#endregion
		#region Events
		private void OnItemDataChanged(ITreeListContent data)
		{
			// Data that is not an encounter, such as a category row, leaves m_encounter null,
			// which only hides the difficulty icon.
			m_encounter = data == null ? null : data as WorldMapEncounterGameData;
			Refresh();
		}
		#endregion
		#region Methods

		private void Refresh()
		{
			if(m_encounter != null)
			{
				if(m_item != null)
				{
					m_item.SetVisualDisabled( SingletonBehavior<WorldMapGlobal>.Instance.HasSeenEncounter(m_encounter.ID) );
				}

				if (DifficultyIndicator)
				{
					LevelDifficultyIcons LDI = m_encounter.GetDifficultyInfo();
					// Encounters without difficulty info hide the icon instead of keeping an old
					// sprite.
					if (LDI != null)
					{
						DifficultyIndicator.spriteName = LDI.IconName;
						DifficultyIndicator.gameObject.SetActive(true);
					}
					else
					{
						DifficultyIndicator.gameObject.SetActive(false);
					}
				}
			}
			else if(DifficultyIndicator)
			{
				DifficultyIndicator.gameObject.SetActive(false);
			}
		}
		#endregion
	}
}
