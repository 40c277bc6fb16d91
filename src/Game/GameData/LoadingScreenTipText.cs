/*
 * Holds a loading tip as two string table IDs, a title and a description, read by Parse. The Get
 * methods fetch the text for each ID from the LoadingTips table through StringTableManager,
 * optionally with a gender.
 */
using System;
using Onyx;
using UnityEngine;
using Newtonsoft.Json;

namespace Game.GameData
{
	public class LoadingScreenTipText : GameDataStructure
	{
		public LoadingScreenTipText()
		{
		}

		
		public int Title { get; private set; }
        
        
        /// <summary>
        /// Reports LoadingTips, the table that the GetTitle overloads pass to the lookup; this
        /// differs from the Gui table used by the other text types here.
        /// </summary>
        public StringTableType TitleStringTable
        {
            get { return StringTableType.LoadingTips; }
        }
        
		
		public string GetTitle()
		{
			return StringTableManager.GetText( StringTableType.LoadingTips, Title );
		}
        
		
		public string GetTitle( Gender gender )
		{
			return StringTableManager.GetText( StringTableType.LoadingTips, Title, gender );
		}
        
		
		public int DescriptionText { get; private set; }
        
        
        public StringTableType DescriptionTextStringTable
        {
            get { return StringTableType.LoadingTips; }
        }
        
		
		public string GetDescriptionText()
		{
			return StringTableManager.GetText( StringTableType.LoadingTips, DescriptionText );
		}
        
		
		public string GetDescriptionText( Gender gender )
		{
			return StringTableManager.GetText( StringTableType.LoadingTips, DescriptionText, gender );
		}

		
		/// <summary>
		/// Starts both IDs at -1 rather than 0.
		/// </summary>
		protected override void InitEmptyComponent()
        {
            Title = -1;
            DescriptionText = -1;
        }

		
		/// <summary>
		/// Both IDs use ReadAsInt32().Value, so a JSON null throws. An absent property keeps
		/// whatever value the field already had.
		/// </summary>
		public override void Parse( JsonTextReader jsonReader )
        {
            while ( jsonReader.Read() )
            {
                if ( jsonReader.TokenType == JsonToken.PropertyName )
                {
                    var currentProperty = jsonReader.Value as string;
                    if ( currentProperty.Equals( "Title" ) )
                    { Title = jsonReader.ReadAsInt32().Value; }
                    else if ( currentProperty.Equals( "DescriptionText" ) )
                    { DescriptionText = jsonReader.ReadAsInt32().Value; }
                }
                else if ( jsonReader.TokenType == JsonToken.EndObject )
                { return; }
            }
        }
	}
}
