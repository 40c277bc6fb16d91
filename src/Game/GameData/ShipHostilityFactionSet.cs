/*
 * Holds a hostility rule for one faction: a faction Guid and a conditional expression read from
 * JSON. Parse stores the Guid and the conditional, and UpdateReferences resolves the Guid into a
 * FactionGameData object. FactionReference is only set from that lookup after both calls in that
 * order, while FactionReferenceID keeps the raw Guid.
 */
using System;
using OEIFormats.FlowCharts;

namespace Game.GameData
{
	public class ShipHostilityFactionSet : Onyx.GameDataStructure
	{
		#region Members
		public FactionGameData FactionReference { get { return mFactionReference; } }
		public Guid FactionReferenceID { get { return mFactionReferenceID; } }
		public ConditionalExpression HostilityConditionals { get { return mHostilityConditionals; } }
		#endregion // Members
		
		#region GameDataStructure
		public override void UpdateReferences(Onyx.IGameDataProvider gameDataManager)
		{
			// A missing object or one of another type gives null from the as-cast, which
			// FactionGameData.Empty replaces.
			mFactionReference = gameDataManager.GetGameDataObject(mFactionReferenceID) as FactionGameData;
			if( mFactionReference == null )
			{	mFactionReference = FactionGameData.Empty; }
		}
		
		protected override void InitEmptyComponent()
		{
			mFactionReference = FactionGameData.Empty;
		}

		public override void Parse(Newtonsoft.Json.JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.PropertyName)
				{
					string curProp = jsonReader.Value as string;
					// new Guid throws on a string that is not a valid Guid.
					if (curProp.Equals("FactionReferenceID"))	// Guid
					{	mFactionReferenceID = new Guid(jsonReader.ReadAsString()); }
					else if (curProp.Equals("HostilityConditionals"))	// ConditionalExpression
					{	mHostilityConditionals = Onyx.GameDataObject.ParseConditional(jsonReader); }
				}
				else if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.EndObject)
				{
					// The loop ends on this object's EndObject, leaving the reader there for the
					// caller.
					break;
				}
			}
		}
		#endregion // GameDataStructure

		#region Private Members
		private FactionGameData mFactionReference;
		private Guid mFactionReferenceID;
		private ConditionalExpression mHostilityConditionals;
		#endregion // Private Members
	}
}
