/*
 * Describes a recipe category: its enchant category, a display-name id looked up in the Recipes
 * string table, and an optional skill requirement. Parse creates a new SkillValue when that
 * property appears and fills it through SkillValue.Parse. UpdateReferences passes the provider on
 * only when a requirement exists. The shared Empty instance has a default SkillValue and a
 * DisplayName of -1.
 */
using System;
using Onyx;

namespace Game.GameData
{
	public class RecipeCategoryComponent : GameDataComponent
	{
		/// <summary>
		/// Backing field for Empty, created on first access.
		/// </summary>
		static RecipeCategoryComponent s_empty;
		
		
		public RecipeCategoryComponent()
		{
		}
		
		
		public static RecipeCategoryComponent Empty
		{
			get
			{
				if ( s_empty == null ) {
					s_empty = new RecipeCategoryComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}


		public EnchantCategory Category { get; private set; }
		/// <summary>
		/// Integer id into the Recipes string table. It is -1 on the Empty instance.
		/// </summary>
		public int DisplayName { get; private set; }
        public StringTableType DisplayNameStringTable
        {
            get { return StringTableType.Recipes; }
        }
        public string GetDisplayName()
        {
            return StringTableManager.GetText(StringTableType.Recipes, DisplayName);
        }
        public string GetDisplayName( Gender gender )
        {
            return StringTableManager.GetText(StringTableType.Recipes, DisplayName, gender);
        }
		/// <summary>
		/// Null after Parse when the JSON has no SkillRequirement property.
		/// </summary>
		public SkillValue SkillRequirement  			{ get; set; }
		
		/// <summary>
		/// A parsed category without a skill requirement has nothing to resolve, so the null check
		/// skips it.
		/// </summary>
		public override void UpdateReferences(IGameDataProvider gameDataManager)
		{
			if ( SkillRequirement != null )
				SkillRequirement.UpdateReferences( gameDataManager );
		}

		protected override void InitEmptyComponent()
		{
			// Empty always has a non-null requirement, unlike a parsed category that lacks the
			// property.
			SkillRequirement = new SkillValue();
			DisplayName = -1;
		}

		public override void Parse( Newtonsoft.Json.JsonTextReader jsonReader )
		{
			while (jsonReader.Read()) {
		        if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.PropertyName) {
					string name = (string)jsonReader.Value;
					// The category name must match an EnchantCategory member exactly, or
					// Enum.Parse throws.
					if ( name.Equals("Category", StringComparison.Ordinal) ) {
						this.Category = (EnchantCategory) Enum.Parse(typeof(EnchantCategory), jsonReader.ReadAsString());
					} else
					if ( name.Equals("DisplayName", StringComparison.Ordinal) ) {
		        	    this.DisplayName = jsonReader.ReadAsInt32().Value;
					} else
					if ( name.Equals("SkillRequirement", StringComparison.Ordinal) ) {
						// A fresh SkillValue is made for each occurrence, so a repeated property
						// replaces the earlier requirement instead of merging with it.
						this.SkillRequirement = new SkillValue();
						SkillValue.Parse( jsonReader, this.SkillRequirement );
					}
		        }
		        else
		        if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.EndObject) break;
		    }
		}
	}
}
