using Onyx;
using System;
using Newtonsoft.Json;



namespace Game.GameData
{
	/// <summary>
	/// A component that assigns a category to a glossary entry.
	/// </summary>
	public class GlossaryCategoryComponent : GameDataComponent
	{
		
		private static GlossaryCategoryComponent s_empty;

		public GlossaryCategoryComponent()
		{
		}
		
		public static GlossaryCategoryComponent Empty
		{
			get
			{
				if( s_empty == null )
				{
					s_empty = new GlossaryCategoryComponent();
					s_empty.InitEmptyComponent();
				}
				
				return s_empty;
			}
		}

		/// <summary>
		/// Gets or sets the category's display name.
		/// </summary>
		/// <value>The display name.</value>
		public int DisplayName
		{
			get;
			private set;
		}
		
		/// <summary>
		/// Gets the string table that DisplayName can be found in.
		/// </summary>
		/// <value>The 'display name' string table.</value>
		public StringTableType DisplayNameStringTable
		{
			get
			{
				return StringTableType.Gui;
			}
		}
		
		/// <summary>
		/// Gets the localized text represented by DisplayName.
		/// </summary>
		/// <returns>The display name.</returns>
		public string GetDisplayName()
		{
			return StringTableManager.GetText( StringTableType.Gui, this.DisplayName );
		}
		
		/// <summary>
		/// Gets the localized text represented by DisplayName.
		/// </summary>
		/// <param name="gender">The specific language gender to use.</param>
		/// <returns>The display name.</returns>
		public string GetDisplayName(Gender gender)
		{
			return StringTableManager.GetText( StringTableType.Gui, this.DisplayName, gender );
		}

		/// <summary>
		/// Gets or sets the meta category the category belongs to.
		/// </summary>
		/// <value>The meta category.</value>
		public GlossaryMetaCategory MetaCategory
		{
			get;
			private set;
		}


		protected override void InitEmptyComponent()
		{
			this.DisplayName = -1;
		}


		public override void Parse( JsonTextReader jsonReader )
		{
			while( jsonReader.Read() )
			{
				if( jsonReader.TokenType == JsonToken.PropertyName )
				{
					string text = jsonReader.Value as string;
					
					if( text.Equals("DisplayName") )
					{
						this.DisplayName = jsonReader.ReadAsInt32().Value;
					}
					else if( text.Equals("MetaCategory") )
					{
						this.MetaCategory = (GlossaryMetaCategory) Enum.Parse( typeof( GlossaryMetaCategory ), jsonReader.ReadAsString() );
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
