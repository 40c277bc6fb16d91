/*
 * Defines the glossary category data object and a serializable reference to it. A category wraps
 * the GlossaryCategoryComponent attached in AssignComponentLinks and exposes its display name. As
 * tree-list content, its children are the journal-shown, visible, top-level glossary entries whose
 * Category is this object, sorted by display name. The reference resolves a category by ID lazily
 * through ResourceManager and falls back to Empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
	public class GlossaryCategoryGameData : GameDataObject, ITreeListContentWithChildren, ITreeListContent
	{
		public const string DataTypeID = "a6a583c5-91f7-4728-8357-294ceb11c565";
		public const string BundleName = "gui";

		public GlossaryCategoryGameData()
		{
		}
		
		/// <summary>
		/// Built on first access and initialised once with InitEmptyGameDataObject; the same
		/// instance is returned afterwards and is what unresolved references point at.
		/// </summary>
		public static GlossaryCategoryGameData Empty
		{
			get
			{
				if(s_empty == null)
				{
					s_empty = new GlossaryCategoryGameData();
					s_empty.InitEmptyGameDataObject();
				}
					
				return s_empty;
			}
		}
		private static GlossaryCategoryGameData s_empty = null;

		/// <summary>
		/// Null until AssignComponentLinks runs, so that call must come before any display-name
		/// wrapper is used.
		/// </summary>
		public GlossaryCategoryComponent GlossaryCategoryComponent { get; private set; }
		
		public int DisplayName { get { return GlossaryCategoryComponent.DisplayName; } }
		public string GetDisplayName()
		{
			return GlossaryCategoryComponent.GetDisplayName();
		}
		
		public string GetDisplayName(Gender gender)
		{
			return GlossaryCategoryComponent.GetDisplayName(gender);
		}
		
		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();
			
			GlossaryCategoryComponent = GetComponent(typeof(GlossaryCategoryComponent)) as GlossaryCategoryComponent;
			
			// Falling back to the shared Empty component lets the wrappers read a component even
			// when the object has none attached.
			if(GlossaryCategoryComponent == null)
				GlossaryCategoryComponent = Game.GameData.GlossaryCategoryComponent.Empty;
		}
		
		public string GetTreeListDisplayName()
		{
			return GetDisplayName();
		}
		
		public void LoadTreeListChildren(Game.UI.UITreeListItem intoItem)
		{
			var displayList = GetChildren();
			
			// GetChildren returns a deferred query, so Any and the loop each evaluate it over
			// Glossary.GlossaryEntries.
			if(displayList.Any())
			{
				foreach(var item in displayList)
					intoItem.AddChild(item);
			}
			else
			{
				// An empty category still gets one placeholder child holding the tree list's
				// no-children text.
				intoItem.AddChild(Game.UI.UITreeList.NoChildrenDefaultString.GetText(), true);
			}
		}
		
		public IEnumerable<ITreeListContent> GetChildren()
		{
			// Entries whose ParentObject is set are skipped, so only top-level entries of this
			// category appear at this level.
			return Glossary.GlossaryEntries.Where(entry => entry.ShowInJournal && entry.IsVisible && entry.Category == this && DataObject.IsNullOrEmpty(entry.ParentObject)).OrderBy(entry => entry.GetTreeListDisplayName()).Cast<ITreeListContent>();
		}
	}

	[Serializable]
	public class GlossaryCategoryGameDataReference : GameDataReference
	{
		public GlossaryCategoryGameDataReference()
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

		public GlossaryCategoryGameData Data
		{
			get
			{
				if(m_data != null)
					return m_data;
				
				AssignReference();
				
				return m_data;
			}
		}

		private GlossaryCategoryGameData m_data;

		public override void AssignReference()
		{
			base.AssignReference();
			
			// A missing or differently typed object makes the cast null; that falls back to Empty
			// and, in play mode only, clears the ID.
			m_data = ResourceManager.GetGameDataObject(ID) as GlossaryCategoryGameData;
			
			if(m_data == null)
			{
				m_data = GlossaryCategoryGameData.Empty;
				
				if(Application.isPlaying)
					ID = Guid.Empty;
			}
		}
		
		public GlossaryCategoryComponent GlossaryCategoryComponent
		{
			get
			{
				if(m_data != null)
					return m_data.GlossaryCategoryComponent;
				
				AssignReference();
				
				return m_data.GlossaryCategoryComponent;
			}
		}


		#region Redirectors
		public int DisplayName { get { return GlossaryCategoryComponent.DisplayName; } }
		public string GetDisplayName()
		{
			return GlossaryCategoryComponent.GetDisplayName();
		}
		
		public string GetDisplayName(Gender gender)
		{
			return GlossaryCategoryComponent.GetDisplayName(gender);
		}
		#endregion	

		private static Guid[] s_dataTypeIDs = { new Guid("a6a583c5-91f7-4728-8357-294ceb11c565") };
	}
}
