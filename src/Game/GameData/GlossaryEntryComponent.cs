using Onyx;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;



namespace Game.GameData
{
	/// <summary>
	/// A component that contains info regarding a glossary entry, such as texts, categories, and links.
	/// </summary>
	public class GlossaryEntryComponent : GameDataComponent
	{
		
		private static GlossaryEntryComponent s_empty;

		public GlossaryEntryComponent()
		{
		}
		
		public static GlossaryEntryComponent Empty
		{
			get
			{
				if( s_empty == null )
				{
					s_empty = new GlossaryEntryComponent();
					s_empty.InitEmptyComponent();
				}
				
				return s_empty;
			}
		}

		/// <summary>
		/// Gets or sets the name of the entry as it appears in the cyclopedia entry.
		/// </summary>
		/// <value>The term cyclopedia.</value>
		public int TermCyclopedia
		{
			get;
			private set;
		}
		
		/// <summary>
		/// Gets the string table that TermCyclopedia can be found in.
		/// </summary>
		/// <value>The 'term cyclopedia' string table.</value>
		public StringTableType TermCyclopediaStringTable
		{
			get
			{
				return StringTableType.Cyclopedia;
			}
		}
		
		/// <summary>
		/// Gets the localized text represented by TermCyclopedia.
		/// </summary>
		/// <returns>The term cyclopedia.</returns>
		public string GetTermCyclopedia()
		{
			return StringTableManager.GetText( StringTableType.Cyclopedia, this.TermCyclopedia );
		}
		
		/// <summary>
		/// Gets the localized text represented by TermCyclopedia.
		/// </summary>
		/// <param name="gender">The specific language gender to use.</param>
		/// <returns>The term cyclopedia.</returns>
		public string GetTermCyclopedia(Gender gender)
		{
			return StringTableManager.GetText( StringTableType.Cyclopedia, this.TermCyclopedia, gender );
		}
		

		/// <summary>
		/// Gets or sets the name of the entry as it appears in the short glossary lists.
		/// </summary>
		/// <value>The term GUI.</value>
		public int TermGui
		{
			get;
			private set;
		}
		
		/// <summary>
		/// Gets the string table that TermGui can be found in.
		/// </summary>
		/// <value>The 'term GUI' string table.</value>
		public StringTableType TermGuiStringTable
		{
			get
			{
				return StringTableType.Gui;
			}
		}
		
		/// <summary>
		/// Gets the localized text represented by TermGui.
		/// </summary>
		/// <returns>The term GUI.</returns>
		public string GetTermGui()
		{
			return StringTableManager.GetText( StringTableType.Gui, this.TermGui );
		}
		
		/// <summary>
		/// Gets the localized text represented by TermGui.
		/// </summary>
		/// <param name="gender">The specific language gender to use.</param>
		/// <returns>The term GUI.</returns>
		public string GetTermGui(Gender gender)
		{
			return StringTableManager.GetText( StringTableType.Gui, this.TermGui, gender );
		}


		/// <summary>
		/// Gets or sets the text in the description box of the cyclopedia entry.
		/// </summary>
		/// <value>The description cyclopedia.</value>
		public int DescriptionCyclopedia
		{
			get;
			private set;
		}
		
		/// <summary>
		/// Gets the string table that DescriptionCyclopedia can be found in.
		/// </summary>
		/// <value>The 'description cyclopedia' string table.</value>
		public StringTableType DescriptionCyclopediaStringTable
		{
			get
			{
				return StringTableType.Cyclopedia;
			}
		}
		
		/// <summary>
		/// Gets the localized text represented by DescriptionCyclopedia.
		/// </summary>
		/// <returns>The description cyclopedia.</returns>
		public string GetDescriptionCyclopedia()
		{
			return StringTableManager.GetText( StringTableType.Cyclopedia, this.DescriptionCyclopedia );
		}
		
		/// <summary>
		/// Gets the localized text represented by DescriptionCyclopedia.
		/// </summary>
		/// <param name="gender">The specific language gender to use.</param>
		/// <returns>The description cyclopedia.</returns>
		public string GetDescriptionCyclopedia(Gender gender)
		{
			return StringTableManager.GetText( StringTableType.Cyclopedia, this.DescriptionCyclopedia, gender );
		}
		

		/// <summary>
		/// Gets or sets the text in the description box of the short glossary.
		/// </summary>
		/// <value>The description GUI.</value>
		public int DescriptionGui
		{
			get;
			private set;
		}
		
		/// <summary>
		/// Gets the string table that DescriptionGui can be found in.
		/// </summary>
		/// <value>The 'description GUI' string table.</value>
		public StringTableType DescriptionGuiStringTable
		{
			get
			{
				return StringTableType.Gui;
			}
		}
		
		/// <summary>
		/// Gets the localized text represented by DescriptionGui.
		/// </summary>
		/// <returns>The description GUI.</returns>
		public string GetDescriptionGui()
		{
			return StringTableManager.GetText( StringTableType.Gui, this.DescriptionGui );
		}
		
		/// <summary>
		/// Gets the localized text represented by DescriptionGui.
		/// </summary>
		/// <param name="gender">The specific language gender to use.</param>
		/// <returns>The description GUI.</returns>
		public string GetDescriptionGui(Gender gender)
		{
			return StringTableManager.GetText( StringTableType.Gui, this.DescriptionGui, gender );
		}

		/// <summary>
		/// Gets or sets the tactical description text in the cyclopedia.
		/// </summary>
		/// <value>The description tactical.</value>
		public int DescriptionTactical
		{
			get;
			private set;
		}
		
		/// <summary>
		/// Gets the string table that DescriptionTactical can be found in.
		/// </summary>
		/// <value>The 'description tactical' string table.</value>
		public StringTableType DescriptionTacticalStringTable
		{
			get
			{
				return StringTableType.Cyclopedia;
			}
		}
		
		/// <summary>
		/// Gets the localized text represented by DescriptionTactical.
		/// </summary>
		/// <returns>The description tactical.</returns>
		public string GetDescriptionTactical()
		{
			return StringTableManager.GetText( StringTableType.Cyclopedia, this.DescriptionTactical );
		}
		
		/// <summary>
		/// Gets the localized text represented by DescriptionTactical.
		/// </summary>
		/// <param name="gender">The specific language gender to use.</param>
		/// <returns>The description tactical.</returns>
		public string GetDescriptionTactical(Gender gender)
		{
			return StringTableManager.GetText( StringTableType.Cyclopedia, this.DescriptionTactical, gender );
		}


		/// <summary>
		/// Gets or sets the category that the entry belongs to.
		/// </summary>
		/// <value>The category.</value>
		public GlossaryCategoryGameData Category
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets or sets the guid of the category that the entry belongs to.
		/// </summary>
		/// <value>The category.</value>
		public Guid CategoryID
		{
			get;
			private set;
		}


		/// <summary>
		/// Gets or sets whether or not the entry should be shown in the journal.
		/// </summary>
		/// <value>The show in journal.</value>
		public bool ShowInJournal
		{
			get;
			private set;
		}


		/// <summary>
		/// Gets or sets whether or not the word will create a link in a case sensitive manner.
		/// </summary>
		/// <value>The case sensitive.</value>
		public bool CaseSensitive
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets or sets whether or not links to the entry are added automatically.
		/// </summary>
		/// <value>The automatically add links.</value>
		public bool AutomaticallyAddLinks
		{
			get;
			private set;
		}



		/// <summary>
		/// the list of entries that are linked from this entry.
		/// </summary>
		/// <value>The linked entries.</value>
		public List<GlossaryEntryGameData> LinkedEntries
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets or sets the linked entries IDs. the actual list with objects is generated at runtime
		/// </summary>
		/// <value>The linked entries IDs.</value>
		public List<Guid> LinkedEntriesIDs
		{
			get;
			private set;
		}



		/// <summary>
		/// Gets or sets the parent object, if this is a nested entry in another entry
		/// </summary>
		/// <value>The parent object.</value>
		public GlossaryEntryGameData ParentObject
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets or sets the parent object identifier. If this is a nested entry in another entry, this will be the parent.
		/// </summary>
		/// <value>The parent object identifier.</value>
		public Guid ParentObjectID
		{
			get;
			private set;
		}



		public override void UpdateReferences( IGameDataProvider gameDataManager )
		{
			this.Category = gameDataManager.GetGameDataObject( this.CategoryID ) as GlossaryCategoryGameData;

			if( this.Category == null )
			{
				this.Category = GlossaryCategoryGameData.Empty;
			}


			this.ParentObject = gameDataManager.GetGameDataObject( this.ParentObjectID ) as GlossaryEntryGameData;

			if( this.ParentObject == null )
			{
				this.ParentObject = GlossaryEntryGameData.Empty;
			}



			this.LinkedEntries = new List<GlossaryEntryGameData>();

			if( this.LinkedEntriesIDs != null )
			{
				for( int i = 0; i < this.LinkedEntriesIDs.Count; i++ )
				{
					if( this.LinkedEntriesIDs[ i ] != Guid.Empty )
					{
						GlossaryEntryGameData item = gameDataManager.GetGameDataObject( this.LinkedEntriesIDs[ i ] ) as GlossaryEntryGameData;

						if( item != null )
						{
							this.LinkedEntries.Add( item );
						}
						else
						{
							this.LinkedEntries.Add( GlossaryEntryGameData.Empty );
						}
					}
					else
					{
						this.LinkedEntries.Add( GlossaryEntryGameData.Empty );
					}
				}
			}
		}


		protected override void InitEmptyComponent()
		{
			this.Category = GlossaryCategoryGameData.Empty;
			this.ParentObject = GlossaryEntryGameData.Empty;
			
			this.LinkedEntries = new List<GlossaryEntryGameData>();

			this.TermCyclopedia = -1;
			this.TermGui = -1;
			this.DescriptionCyclopedia = -1;
			this.DescriptionGui = -1;
			this.DescriptionTactical = -1;
			
		}


		public override void Parse( JsonTextReader jsonReader )
		{
			while( jsonReader.Read() )
			{
				if( jsonReader.TokenType == JsonToken.PropertyName )
				{
					string text = jsonReader.Value as string;
					
					if( text.Equals("TermCyclopedia") )
					{
						this.TermCyclopedia = jsonReader.ReadAsInt32().Value;
					}
					else if( text.Equals("TermGui") )
					{
						this.TermGui = jsonReader.ReadAsInt32().Value;
					}
					else if( text.Equals("DescriptionCyclopedia") )
					{
						this.DescriptionCyclopedia = jsonReader.ReadAsInt32().Value;
					}
					else if( text.Equals("DescriptionGui") )
					{
						this.DescriptionGui = jsonReader.ReadAsInt32().Value;
					}
					else if( text.Equals("DescriptionTactical") )
					{
						this.DescriptionTactical = jsonReader.ReadAsInt32().Value;
					}
					else if( text.Equals("CategoryID") )
					{
						this.CategoryID = new System.Guid( jsonReader.ReadAsString() );
					}
					else if( text.Equals("ShowInJournal") )
					{
						this.ShowInJournal = bool.Parse( jsonReader.ReadAsString() );
					}
					else if( text.Equals("CaseSensitive") )
					{
						this.CaseSensitive = bool.Parse( jsonReader.ReadAsString() );
					}
					else if( text.Equals("AutomaticallyAddLinks") )
					{
						this.AutomaticallyAddLinks = bool.Parse( jsonReader.ReadAsString() );
					}
					else if( text.Equals("LinkedEntriesIDs") )
					{
						this.LinkedEntriesIDs = GameDataObject.ParseGuidArray(jsonReader);
					}
					else if( text.Equals("ParentObjectID") )
					{
						this.ParentObjectID = new System.Guid( jsonReader.ReadAsString() );
					}
				}
				else if( jsonReader.TokenType == JsonToken.EndObject )
				{
					return;
				}
			}
		}
	}
}
