/*
 * Defines the glossary entry data object and a serializable reference to it. An entry wraps a
 * GlossaryEntryComponent, attached in AssignComponentLinks, whose int fields choose which term and
 * description texts exist; a negative value means that text is absent. GetTerm and
 * GetDescriptionText pick among those texts by fixed priority, and the description also feeds
 * tooltips. Children come from CyclopediaManager for the tree list, while top-level entries are
 * listed by their category. The reference resolves an entry by ID lazily through ResourceManager
 * and converts implicitly to the entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
	public class GlossaryEntryGameData : GameDataObject, ITreeListContentWithChildren, IAbilityTooltipContent, ITreeListContent, IDisplayName, IIcon
	{
		public const string DataTypeID = "4d094e60-e122-401c-8651-70c588e12f1b";
		public const string BundleName = "gui";

		public GlossaryEntryGameData()
		{
		}
		
		/// <summary>
		/// Created on first access and initialised once; later calls return that same instance,
		/// which unresolved references fall back to.
		/// </summary>
		public static GlossaryEntryGameData Empty
		{
			get
			{
				if(s_empty == null)
				{
					s_empty = new GlossaryEntryGameData();
					s_empty.InitEmptyGameDataObject();
				}
					
				return s_empty;
			}
		}
		private static GlossaryEntryGameData s_empty = null;

		/// <summary>
		/// Null until AssignComponentLinks runs, and every wrapper below dereferences it, so that
		/// call must happen first.
		/// </summary>
		public GlossaryEntryComponent GlossaryEntryComponent { get; private set; }
		
		public int TermCyclopedia { get { return GlossaryEntryComponent.TermCyclopedia; } }
		public string GetTermCyclopedia()
		{
			return GlossaryEntryComponent.GetTermCyclopedia();
		}
		
		public string GetTermCyclopedia(Gender gender)
		{
			return GlossaryEntryComponent.GetTermCyclopedia(gender);
		}
		
		public int TermGui { get { return GlossaryEntryComponent.TermGui; } }
		public string GetTermGui()
		{
			return GlossaryEntryComponent.GetTermGui();
		}
		
		public string GetTermGui(Gender gender)
		{
			return GlossaryEntryComponent.GetTermGui(gender);
		}
		
		public int DescriptionCyclopedia { get { return GlossaryEntryComponent.DescriptionCyclopedia; } }
		public string GetDescriptionCyclopedia()
		{
			return GlossaryEntryComponent.GetDescriptionCyclopedia();
		}
		
		public string GetDescriptionCyclopedia(Gender gender)
		{
			return GlossaryEntryComponent.GetDescriptionCyclopedia(gender);
		}
		
		public int DescriptionGui { get { return GlossaryEntryComponent.DescriptionGui; } }
		public string GetDescriptionGui()
		{
			return GlossaryEntryComponent.GetDescriptionGui();
		}
		
		public string GetDescriptionGui(Gender gender)
		{
			return GlossaryEntryComponent.GetDescriptionGui(gender);
		}
		
		public int DescriptionTactical { get { return GlossaryEntryComponent.DescriptionTactical; } }
		public string GetDescriptionTactical()
		{
			return GlossaryEntryComponent.GetDescriptionTactical();
		}
		
		public string GetDescriptionTactical(Gender gender)
		{
			return GlossaryEntryComponent.GetDescriptionTactical(gender);
		}
		
		public GlossaryCategoryGameData Category { get { return GlossaryEntryComponent.Category; } }
		public Guid CategoryID { get { return GlossaryEntryComponent.CategoryID; } }
		
		public bool ShowInJournal { get { return GlossaryEntryComponent.ShowInJournal; } }
		public bool CaseSensitive { get { return GlossaryEntryComponent.CaseSensitive; } }
		public bool AutomaticallyAddLinks { get { return GlossaryEntryComponent.AutomaticallyAddLinks; } }
		public List<GlossaryEntryGameData> LinkedEntries { get { return GlossaryEntryComponent.LinkedEntries; } }
		public GlossaryEntryGameData ParentObject { get { return GlossaryEntryComponent.ParentObject; } }
		public Guid ParentObjectID { get { return GlossaryEntryComponent.ParentObjectID; } }
		
		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();
			
			GlossaryEntryComponent = GetComponent(typeof(GlossaryEntryComponent)) as GlossaryEntryComponent;
			
			// Falling back to the shared Empty component gives the wrappers a component even when
			// the object has none attached.
			if(GlossaryEntryComponent == null)
				GlossaryEntryComponent = Game.GameData.GlossaryEntryComponent.Empty;
		}
		
		public bool IsVisible
		{
			get
			{
				// Because this is always true, filters that test IsVisible together with
				// ShowInJournal select exactly the entries with ShowInJournal set.
				return true;
			}
		}
		
		public bool IsToplevel
		{
			get
			{
				// True when DataObject.IsNullOrEmpty reports no parent; such entries are the ones
				// a category lists directly.
				return DataObject.IsNullOrEmpty(ParentObject);
			}
		}
		
		public bool HasChildren
		{
			get
			{
				// Runs the CyclopediaManager child query each time it is read; nothing is cached.
				return GetChildren().Any();
			}
		}
		
		public bool IsRedirect
		{
			get
			{
				// Only the cyclopedia and GUI descriptions are checked, so an entry whose only
				// description is tactical still counts as a redirect.
				return DescriptionCyclopedia < 0 && DescriptionGui < 0;
			}
		}

		public string GetTerm()
		{
			// The cyclopedia term wins whenever present; with TermCyclopedia -1 the GUI term is
			// returned whatever TermGui holds.
			if(TermCyclopedia >= 0)
				return GetTermCyclopedia();
			else
				return GetTermGui();
		}

		public string GetDescriptionText()
		{
			string text = string.Empty;
			
			// Priority is tactical (only while tactical mode is on), then cyclopedia, then GUI.
			// Example: DescriptionTactical 5 with tactical mode off, DescriptionCyclopedia -1 and
			// DescriptionGui 3 returns the GUI text.
			if(DescriptionTactical >= 0 && TacticalModeManager.IsTacticalModeEnabled)
			{
				text = GetDescriptionTactical();
			}
			else if(DescriptionCyclopedia >= 0)
			{
				text = GetDescriptionCyclopedia();
			}
			else if(DescriptionGui >= 0)
			{
				text = GetDescriptionGui();
			}
			
			// Runs even when no description exists, so the empty string also passes through
			// Glossary.ReplaceWildcards.
			text = Glossary.ReplaceWildcards(text);
			
			return text;
		}

		public string GetTreeListDisplayName()
		{
			return GetTerm();
		}
		
		public void LoadTreeListChildren(Game.UI.UITreeListItem intoItem)
		{
			foreach(GlossaryEntryGameData item in GetChildren())
			{
				// Unlike the category's children, each entry child is added with the extra true
				// argument.
				intoItem.AddChild(item, true);
			}
		}
				
		private IEnumerable<GlossaryEntryGameData> GetChildren()
		{
			// Deferred query against CyclopediaManager.Instance, re-evaluated on every
			// enumeration, filtered to journal-shown entries and sorted by term.
			return CyclopediaManager.Instance.GetChildren(this).Where(entry => entry.ShowInJournal && entry.IsVisible).OrderBy(entry => entry.GetTreeListDisplayName());
		}

		public string GetTooltipContent(GameObject owner, bool advancedMode)
		{
			// Both parameters are ignored; the tooltip is always the wildcard-replaced
			// description.
			return GetDescriptionText();
		}
		
		public string GetName(Gender gender)
		{
			// Gender is ignored; the name is the same term shown in the tree list.
			return GetTerm();
		}
		
		public SpriteKey GetSpriteIcon()
		{
			// Entries have no icon, so the empty sprite key is always returned.
			return SpriteKey.Empty;
		}
		
		public IEnumerable<GlossaryEntryGameData> VisibleLinkedEntries
		{
			get
			{
				// Filters on ShowInJournal only, lazily, over the component's list; that list must
				// not be null when this is enumerated.
				return LinkedEntries.Where(x => x.ShowInJournal);
			}
		}
	}

	[Serializable]
	public class GlossaryEntryGameDataReference : GameDataReference
	{
		public GlossaryEntryGameDataReference()
		{
		}

		public override Guid[] GetDataTypes()
		{
			return s_dataTypeIDs;
		}

		protected override GameDataObject GetGameDataObject()
		{
			return Data;
		}

		public GlossaryEntryGameData Data
		{
			get
			{
				if(m_data != null)
					return m_data;
				
				AssignReference();
				
				return m_data;
			}
		}

		/// <summary>
		/// Reads Data, so converting triggers the lazy lookup; converting a null reference throws
		/// NullReferenceException.
		/// </summary>
		public static implicit operator GlossaryEntryGameData(GlossaryEntryGameDataReference reference)
		{
			return reference.Data;
		}

		private GlossaryEntryGameData m_data;

		public override void AssignReference()
		{
			base.AssignReference();
			
			// A missing or differently typed object makes the cast null and takes the fallback
			// below.
			m_data = ResourceManager.GetGameDataObject(ID) as GlossaryEntryGameData;
			
			if(m_data == null)
			{
				m_data = GlossaryEntryGameData.Empty;
				
				// Cleared only while playing, so an unresolved ID set in the editor is kept for
				// later fixing.
				if(Application.isPlaying)
					ID = Guid.Empty;
			}
		}
		
		public GlossaryEntryComponent GlossaryEntryComponent
		{
			get
			{
				if(m_data != null)
					return m_data.GlossaryEntryComponent;
				
				AssignReference();
				
				return m_data.GlossaryEntryComponent;
			}
		}


		#region Redirectors
		public int TermCyclopedia { get { return GlossaryEntryComponent.TermCyclopedia; } }
		public string GetTermCyclopedia()
		{
			return GlossaryEntryComponent.GetTermCyclopedia();
		}
		
		public string GetTermCyclopedia(Gender gender)
		{
			return GlossaryEntryComponent.GetTermCyclopedia(gender);
		}
		public int TermGui { get { return GlossaryEntryComponent.TermGui; } }
		public string GetTermGui()
		{
			return GlossaryEntryComponent.GetTermGui();
		}
		
		public string GetTermGui(Gender gender)
		{
			return GlossaryEntryComponent.GetTermGui(gender);
		}
		public int DescriptionCyclopedia { get { return GlossaryEntryComponent.DescriptionCyclopedia; } }
		public string GetDescriptionCyclopedia()
		{
			return GlossaryEntryComponent.GetDescriptionCyclopedia();
		}
		
		public string GetDescriptionCyclopedia(Gender gender)
		{
			return GlossaryEntryComponent.GetDescriptionCyclopedia(gender);
		}
		public int DescriptionGui { get { return GlossaryEntryComponent.DescriptionGui; } }
		public string GetDescriptionGui()
		{
			return GlossaryEntryComponent.GetDescriptionGui();
		}
		
		public string GetDescriptionGui(Gender gender)
		{
			return GlossaryEntryComponent.GetDescriptionGui(gender);
		}
		
		public int DescriptionTactical { get { return GlossaryEntryComponent.DescriptionTactical; } }
		public string GetDescriptionTactical()
		{
			return GlossaryEntryComponent.GetDescriptionTactical();
		}
		
		public string GetDescriptionTactical(Gender gender)
		{
			return GlossaryEntryComponent.GetDescriptionTactical(gender);
		}

		public GlossaryCategoryGameData Category { get { return GlossaryEntryComponent.Category; } }
		public Guid CategoryID { get { return GlossaryEntryComponent.CategoryID; } }

		public bool ShowInJournal { get { return GlossaryEntryComponent.ShowInJournal; } }
		public bool CaseSensitive { get { return GlossaryEntryComponent.CaseSensitive; } }
		public bool AutomaticallyAddLinks { get { return GlossaryEntryComponent.AutomaticallyAddLinks; } }
		public List<GlossaryEntryGameData> LinkedEntries { get { return GlossaryEntryComponent.LinkedEntries; } }
		public GlossaryEntryGameData ParentObject { get { return GlossaryEntryComponent.ParentObject; } }
		public Guid ParentObjectID { get { return GlossaryEntryComponent.ParentObjectID; } }
		#endregion	

		private static Guid[] s_dataTypeIDs = { new Guid("4d094e60-e122-401c-8651-70c588e12f1b") };
	}
}
