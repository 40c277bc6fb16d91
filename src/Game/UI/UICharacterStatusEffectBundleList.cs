/*
 * Lists the selected character's status-effect bundles as pooled line widgets, grouped by category
 * under cloned section headers. On selection it subscribes to the character's StatusEffectManager
 * add and clear events. Those events only set a dirty flag, so several changes in one frame cause
 * a single rebuild in the next update. Each rebuild reuses header clones by index and hides the
 * ones left over. It then records whether switching advanced mode would change the list, for the
 * IAdvancedModeCapable parent found in CacheComponents.
 */
using Game;
using Onyx;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using TMPro;
using UnityEngine;

namespace Game.UI
{
	public class UICharacterStatusEffectBundleList : UIParentSelectorListenerPopulator<CharacterStats>, IAdvancedModeContent
	{
		public GameObject RootSection;

		private CharacterStats m_loadedCharacter;

		private bool m_NeedsReload;

		public GameObject DeactivateWhenEmpty;

		/// <summary>
		/// Number of headers used by the current rebuild; pooled headers at or past this index are
		/// hidden when the rebuild ends.
		/// </summary>
		private int m_SectionIndex;

		/// <summary>
		/// Pool of header clones that is kept across rebuilds and only ever grows.
		/// </summary>
		private List<GameObject> m_Sections = new List<GameObject>();

		private IAdvancedModeCapable m_advancedModeParent;

		public bool HasAdvancedContent
		{
			get;
			private set;
		}

		public override void CacheComponents()
		{
			base.CacheComponents();
			m_advancedModeParent = GetComponentInParent<IAdvancedModeCapable>();
		}

		protected override void OnyxDestroy()
		{
			// Detaching before destruction leaves the character's manager with no handlers on this
			// object.
			Unsubscribe();
			base.OnyxDestroy();
		}

		protected override void OnyxUpdate()
		{
			base.OnyxUpdate();
			// A dirty flag with no loaded character is ignored until a new selection arrives.
			if (m_NeedsReload && (bool)m_loadedCharacter)
			{
				RefreshContent();
			}
		}

		private void OnAddStatusEffect(StatusEffectManager sender, StatusEffectInstance effect)
		{
			m_NeedsReload = true;
		}

		private void OnClearStatusEffect(StatusEffectManager sender, StatusEffectInstance effect)
		{
			m_NeedsReload = true;
		}

		protected override void NotifySelectionChanged(CharacterStats stats)
		{
			// This must run before m_loadedCharacter is replaced, because it detaches from the
			// character loaded before.
			Unsubscribe();
			m_loadedCharacter = stats;
			if (!m_loadedCharacter)
			{
				Populate(0);
				return;
			}
			m_loadedCharacter.StatusEffectManager.OnAddStatusEffect += OnAddStatusEffect;
			m_loadedCharacter.StatusEffectManager.OnClearStatusEffect += OnClearStatusEffect;
			RefreshContent();
		}

		private void Unsubscribe()
		{
			if ((bool)m_loadedCharacter)
			{
				m_loadedCharacter.StatusEffectManager.OnAddStatusEffect -= OnAddStatusEffect;
				m_loadedCharacter.StatusEffectManager.OnClearStatusEffect -= OnClearStatusEffect;
			}
		}

		private void RefreshContent()
		{
			m_NeedsReload = false;
			Populate(0);
			m_SectionIndex = 0;
			// lineCount is the clone index for bundle lines. siblingIndex is the sibling position shared by
			// headers and lines, so each header sits directly before its own lines.
			int lineCount = 0;
			int siblingIndex = 0;
			// Groups are sorted by the category's integer value. Bundles with nothing visible in
			// the current mode fall into None, which gets no header or lines.
			foreach (IGrouping<object, StatusEffectBundle> categoryGroup in from x in m_loadedCharacter.StatusEffectManager.StatusEffectBundles.GroupBy(EffectType)
				orderby (int)x.Key
				select x)
			{
				if ((StatusEffectCategoryType)categoryGroup.Key == StatusEffectCategoryType.None)
				{
					continue;
				}
				GameObject section = GetSection();
				// A null section means no RootSection template is set; lines are still listed,
				// only without headers.
				if (section != null)
				{
					section.transform.SetSiblingIndex(siblingIndex++);
					section.name = categoryGroup.Key.ToString();
					TextMeshPro categoryLabel = section.GetComponentInChildren<TextMeshPro>();
					if (categoryLabel != null)
					{
						categoryLabel.text = GetCategoryLabel((StatusEffectCategoryType)categoryGroup.Key);
					}
				}
				foreach (StatusEffectBundle bundle in categoryGroup)
				{
					if (bundle.IsEmpty || !bundle.StatusEffects.Any(ShouldShowStatusEffect))
					{
						continue;
					}
					// Example: if Hostile sorts before Friendly, two hostile bundles and one
					// friendly bundle give the sibling order header, line, line, header, line,
					// with clone indices 0, 1 and 2.
					UIStatusEffectBundleLine uIStatusEffectBundleLine = ActivateClone<UIStatusEffectBundleLine>(lineCount++);
					uIStatusEffectBundleLine.transform.SetSiblingIndex(siblingIndex++);
					uIStatusEffectBundleLine.Load(bundle);
				}
			}
			if ((bool)DeactivateWhenEmpty)
			{
				// Active only when at least one line was made.
				DeactivateWhenEmpty.SetActive(lineCount > 0);
			}
			// Headers pooled by an earlier rebuild with more groups are hidden, not destroyed.
			while (m_SectionIndex < m_Sections.Count)
			{
				m_Sections[m_SectionIndex].gameObject.SetActive(value: false);
				m_SectionIndex++;
			}
			CalculateHasAdvancedContent();
		}

		private bool ShouldShowStatusEffect(StatusEffectInstance effect)
		{
			// Uses party-bar visibility. Advanced mode counts only when a parent was found and is
			// currently in advanced mode.
			return effect.GetShowInUI(StatusEffectFormatMode.PartyBar, m_advancedModeParent != null && m_advancedModeParent.IsAdvancedMode);
		}

		/// <summary>
		/// Set true if any shown line reports advanced content, or if any bundle's party-bar
		/// visibility differs between normal and advanced mode.
		/// </summary>
		private void CalculateHasAdvancedContent()
		{
			HasAdvancedContent = false;
			foreach (GameObject activeChild in ActiveChildren)
			{
				if (activeChild.GetComponent<UIStatusEffectBundleLine>().HasAdvancedContent)
				{
					HasAdvancedContent = true;
					return;
				}
			}
			IList<StatusEffectBundle> statusEffectBundles = m_loadedCharacter.StatusEffectManager.StatusEffectBundles;
			for (int i = 0; i < statusEffectBundles.Count; i++)
			{
				if (statusEffectBundles[i].GetShowInUI(StatusEffectFormatMode.PartyBar, advancedMode: false) != statusEffectBundles[i].GetShowInUI(StatusEffectFormatMode.PartyBar, advancedMode: true))
				{
					HasAdvancedContent = true;
					break;
				}
			}
		}

		/// <summary>
		/// Returns the category boxed as object to serve as the GroupBy key. A bundle is classed
		/// only if at least one of its effects passes ShouldShowStatusEffect. Injury is checked
		/// before Hostile, so a bundle that is both goes under Injury.
		/// </summary>
		private object EffectType(StatusEffectBundle data)
		{
			if (!data.IsEmpty)
			{
				bool hasShownEffect = false;
				ReadOnlyCollection<StatusEffectInstance> statusEffects = data.StatusEffects;
				int count = statusEffects.Count;
				for (int i = 0; i < count; i++)
				{
					if (ShouldShowStatusEffect(statusEffects[i]))
					{
						hasShownEffect = true;
						break;
					}
				}
				if (hasShownEffect)
				{
					if (data.IsInjury)
					{
						return StatusEffectCategoryType.Injury;
					}
					if (data.IsHostile)
					{
						return StatusEffectCategoryType.Hostile;
					}
					return StatusEffectCategoryType.Friendly;
				}
			}
			return StatusEffectCategoryType.None;
		}

		/// <summary>
		/// Gives the header text from GuiStringTable; None or any other value gives empty text.
		/// </summary>
		private string GetCategoryLabel(StatusEffectCategoryType type)
		{
			switch (type)
			{
			case StatusEffectCategoryType.Friendly:
				return GuiStringTable.GetText(4631);
			case StatusEffectCategoryType.Hostile:
				return GuiStringTable.GetText(4632);
			case StatusEffectCategoryType.Injury:
				return GuiStringTable.GetText(3874);
			default:
				return string.Empty;
			}
		}

		/// <summary>
		/// Returns the next header in the pool, cloning RootSection under RootSection's parent when
		/// the pool is used up; every call advances m_SectionIndex. The header is activated and
		/// placed at RootSection's x and z with y set to 0.
		/// </summary>
		private GameObject GetSection()
		{
			if (RootSection == null)
			{
				return null;
			}
			GameObject section;
			if (m_SectionIndex < m_Sections.Count)
			{
				section = m_Sections[m_SectionIndex];
			}
			else
			{
				GameObject newSection = NGUITools.AddChild(RootSection.transform.parent.gameObject, RootSection.gameObject);
				newSection.transform.localScale = RootSection.transform.localScale;
				m_Sections.Add(newSection);
				section = newSection;
			}
			m_SectionIndex++;
			section.transform.localPosition = new Vector3(RootSection.transform.localPosition.x, 0f, RootSection.transform.localPosition.z);
			section.gameObject.SetActive(value: true);
			return section;
		}
	}
}
