/*
 * Wraps a personality record and exposes its value, its character-creation flag and its localized
 * name through the personality component. AssignComponentLinks fills that component and must run
 * before any of these reads, since the component property starts as null. The class also serves as
 * an IDisplayName, answering GetName and ToString from the same localized name.
 */
using UnityEngine;
using Newtonsoft.Json;
using OEIFormats.FlowCharts;
using Onyx;


namespace Game.GameData
{
	public class PersonalityGameData : Onyx.GameDataObject, IDisplayName
	{
		public const string DataTypeID = "9c00eefe-c19c-4674-b100-27bf92c2bf52";
		public const string BundleName = "characters";

		private static PersonalityGameData s_empty = null;
		public PersonalityGameData()
		{
		}
		
		public static PersonalityGameData Empty
		{
			get
			{
				if(PersonalityGameData.s_empty == null)
				{
					PersonalityGameData.s_empty = new PersonalityGameData();
					PersonalityGameData.s_empty.InitEmptyGameDataObject();
				}
				
				return PersonalityGameData.s_empty;
			}
		}
		
		public PersonalityComponent PersonalityComponent
		{
			get;
			private set;
		}



        
		public int Value
		{
			get 
			{
				return PersonalityComponent.Value;
			}
		}

		public bool AvailableInCharacterCreation
		{
			get
			{
				return PersonalityComponent.AvailableInCharacterCreation;
			}
		}
		
        
        /// <summary>
        /// An int held by the component; the readable text comes from GetLocalizedName.
        /// </summary>
        public int  LocalizedName
        {
            get 
			{
                return PersonalityComponent.LocalizedName;
            }
        }
        
        public string  GetLocalizedName()
        {
            return PersonalityComponent.GetLocalizedName();
        }
        
        public string  GetLocalizedName(Game.GameData.Gender gender)
        {
            return PersonalityComponent.GetLocalizedName(gender);
        }
        

		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();

			this.PersonalityComponent = GetComponent(typeof(PersonalityComponent)) as PersonalityComponent;
			// Falls back to the shared empty component so later reads do not hit null.
			if (this.PersonalityComponent == null)
			  	this.PersonalityComponent = PersonalityComponent.Empty;
		}


        /// <summary>
        /// Returns the gendered form of the localized name.
        /// </summary>
        public string GetName(Gender gender)
        {
            return GetLocalizedName(gender);
        }

        /// <summary>
        /// Uses the form without a gender, so string formatting of a personality shows its name.
        /// </summary>
        public override string ToString()
        {
            return GetLocalizedName();
        }
	}
}
