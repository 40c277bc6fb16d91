/*
 * Describes an affliction for display and classification: a name id in the Abilities string table,
 * an icon path, a thin-UI flag and a linked AfflictionTypeGameData. Parse reads the raw values,
 * including the type's GUID, and UpdateReferences resolves that GUID, falling back to
 * AfflictionTypeGameData.Empty. The IIcon members turn the stored data into a gendered name and an
 * atlas sprite key.
 */
using Game.UI;
using Newtonsoft.Json;
using Onyx;
using System;
using System.IO;

namespace Game.GameData
{
	public class AfflictionComponent : GameDataComponent, IIcon, IDisplayName
	{
        #region Private Fields

        private static AfflictionComponent s_empty;

        #endregion // Private Fields

        #region Construction

        public AfflictionComponent()
        {
        }

        public static AfflictionComponent Empty
        {
            get
            {
                if( s_empty == null ) 
                {
                    s_empty = new AfflictionComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }

        #endregion // Construction

        #region Saved Data

        public int DisplayName
        {
            get;
            private set;
        }

        public StringTableType DisplayNameStringTable
        {
            get { return StringTableType.Abilities; }
        }

        public string GetDisplayName()
        {
            return StringTableManager.GetText(StringTableType.Abilities, DisplayName);
        }

        public string GetDisplayName(Gender gender)
        {
            return StringTableManager.GetText(StringTableType.Abilities, DisplayName, gender);
        }

        public string Icon
        {
            get;
            private set;
        }

        public AfflictionTypeGameData AfflictionType
        {
            get;
            private set;
        }

        /// <summary>
        /// Raw GUID from JSON. It stays the default Guid when the property is absent, and
        /// UpdateReferences resolves it into AfflictionType.
        /// </summary>
        public Guid AfflictionTypeID
        {
            get;
            private set;
        }

        public bool IsThinUI
		{
			get;
			private set;
		}

		#endregion // Saved Data

		#region UpdateReferences

		/// <summary>
		/// The ID is passed to the provider as is, with no Guid.Empty check. A lookup that returns
		/// null or a different type leaves AfflictionType set to AfflictionTypeGameData.Empty
		/// instead.
		/// </summary>
		public override void UpdateReferences( IGameDataProvider gameDataManager )
		{
			AfflictionType = gameDataManager.GetGameDataObject( AfflictionTypeID ) as AfflictionTypeGameData;
			if( AfflictionType == null )
			{
				AfflictionType = AfflictionTypeGameData.Empty;
			}
		}

		#endregion // UpdateReferences

		#region Initialization
		
		/// <summary>
		/// The Empty instance starts with the Empty affliction type and -1 as its display name id.
		/// </summary>
		protected override void InitEmptyComponent()
		{
			AfflictionType = AfflictionTypeGameData.Empty;
            DisplayName = -1;
		}

		#endregion // Initialization

		#region Parse

		public override void Parse( JsonTextReader jsonReader )
		{
			while( jsonReader.Read() )
			{
				if( jsonReader.TokenType == JsonToken.PropertyName )
				{
					string value = jsonReader.Value as string;
					if( value.Equals("DisplayName") )
                    {
                        DisplayName = jsonReader.ReadAsInt32().Value;
                    }
                    else if( value.Equals( "Icon" ) )
					{
						Icon = jsonReader.ReadAsString();
					}
					else if( value.Equals("AfflictionTypeID") )
					{
						// new Guid throws FormatException on text that is not a GUID, and
						// ArgumentNullException on a JSON null.
						AfflictionTypeID = new Guid( jsonReader.ReadAsString() );
					}
					else if( value.Equals("IsThinUI") )
					{
						IsThinUI = bool.Parse(jsonReader.ReadAsString());
					}
				}
				else if( jsonReader.TokenType == JsonToken.EndObject )
				{
					return;
				}
			}
		}

		#endregion // Parse

        #region IIcon

        /// <summary>
        /// Serves the IIcon name request by delegating to the gendered display-name overload.
        /// </summary>
        public string GetName(Gender gender)
        {
            return this.GetDisplayName(gender);
        }

        public SpriteKey GetSpriteIcon()
        {
            // Drops the folder and extension from the stored path, so Icons/burn.png becomes burn,
            // then looks that name up in the SpellAbilityIcons dynamic atlas.
            string spriteName = Path.GetFileNameWithoutExtension(this.Icon);
            return SingletonBehavior<UIAtlasManager>.Instance.GetKeyForDynamicSprite(DynamicAtlasType.SpellAbilityIcons, spriteName);
        }

        #endregion
    }
}
