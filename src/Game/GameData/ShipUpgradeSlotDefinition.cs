/*
 * Defines one ship upgrade slot: its slot type, whether it is locked, and its default upgrades.
 * Parse reads the type, the lock flag and a list of upgrade Guids. UpdateReferences then builds
 * DefaultItems from those Guids, so DefaultItems holds resolved objects only after both calls.
 * InitEmptyComponent gives it an empty list.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Game.GameData
{
	public class ShipUpgradeSlotDefinition : Onyx.GameDataStructure
	{
		#region Members
        public ShipUpgradeSlotType UpgradeType { get { return mUpgradeType; } }
		public bool Locked { get { return mLocked; } }
		public List<ShipUpgradeGameData> DefaultItems { get { return mDefaultItems; } }
		public List<Guid> DefaultItemsIDs { get { return mDefaultItemsIDs; } }
		#endregion // Members

		#region GameDataStructure
		/// <summary>
		/// After all the objects have been parsed this is called in order to update the references to GameDataManager
		/// </summary>
		/// <param name="gameDataManager">The GameDataManager</param>
		public override void UpdateReferences( Onyx.IGameDataProvider gameDataManager )
		{
			// The list is rebuilt on every call with exactly one entry per Guid, in order, so
			// afterwards DefaultItems[i] matches DefaultItemsIDs[i]. For example, IDs [A,
			// Guid.Empty, C], where C is not found, give [itemA, Empty, Empty].
			mDefaultItems = new List<ShipUpgradeGameData>();
			// With no DefaultItemsIDs key parsed, the list stays empty.
			if( mDefaultItemsIDs != null )
			{
				for( int i = 0; i < mDefaultItemsIDs.Count; ++i )
				{
					if(mDefaultItemsIDs[i] != Guid.Empty)
					{
						ShipUpgradeGameData item = gameDataManager.GetGameDataObject(mDefaultItemsIDs[i]) as ShipUpgradeGameData;
						if( item != null )
						{	mDefaultItems.Add( item ); }
						else
						{	mDefaultItems.Add(ShipUpgradeGameData.Empty); }
					}
					else
					{	mDefaultItems.Add(ShipUpgradeGameData.Empty); }
				}
			}
		}

		protected override void InitEmptyComponent()
		{
			mDefaultItems = new List<ShipUpgradeGameData>();
		}
		#endregion // GameDataStructure
		
		#region Parsing
        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    // Locked is read as a string and passed to bool.Parse, which takes True or
                    // False in any letter case and throws otherwise.
                    string curProp = jsonReader.Value as string;
					if( curProp.Equals( "UpgradeType" ) )
					{ 
                        this.mUpgradeType = (ShipUpgradeSlotType)Enum.Parse(typeof(ShipUpgradeSlotType), jsonReader.ReadAsString());
					}
					else if( curProp.Equals( "Locked" ) )
					{	this.mLocked = bool.Parse(jsonReader.ReadAsString()); }
					else if( curProp.Equals("DefaultItemsIDs"))
					{	mDefaultItemsIDs = Onyx.GameDataObject.ParseGuidArray(jsonReader); }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    break;
                }
            }
        }
		#endregion // Parsing

		#region Private Members
		private ShipUpgradeSlotType mUpgradeType;
		private bool mLocked;
		private List<ShipUpgradeGameData> mDefaultItems;
		private List<Guid> mDefaultItemsIDs;
		#endregion // Private Members
	}
}
