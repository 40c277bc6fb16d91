/*
 * Holds one captain-specific hostility rule read from JSON: a captain Guid and a conditional
 * expression. Parse fills the Guid and the conditional, and UpdateReferences turns that Guid into
 * a ShipCaptainGameData object. CaptainReference is therefore resolved only after both calls in
 * that order, while CaptainReferenceID keeps the raw Guid.
 */
using System;
using OEIFormats.FlowCharts;

namespace Game.GameData
{
	public class ShipHostilityCaptainOverride : Onyx.GameDataStructure
	{
		#region Members
		public ShipCaptainGameData CaptainReference { get { return mCaptainReference; } }
		public Guid CaptainReferenceID { get { return mCaptainReferenceID; } }
		public ConditionalExpression HostilityConditionals { get { return mHostilityConditionals; } }
		#endregion // Members
		
		#region GameDataStructure
		public override void UpdateReferences(Onyx.IGameDataProvider gameDataManager)
		{
			// A failed lookup or an object of another type both leave the as-cast null, and
			// ShipCaptainGameData.Empty takes its place.
			mCaptainReference = gameDataManager.GetGameDataObject(mCaptainReferenceID) as ShipCaptainGameData;
			if( mCaptainReference == null )
			{	mCaptainReference = ShipCaptainGameData.Empty; }
		}
		
		protected override void InitEmptyComponent()
		{
			mCaptainReference = ShipCaptainGameData.Empty;
		}

		public override void Parse(Newtonsoft.Json.JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.PropertyName)
				{
					string curProp = jsonReader.Value as string;
					// new Guid throws if the string is not in a valid Guid format.
					if (curProp.Equals("CaptainReferenceID"))	// Guid
					{	mCaptainReferenceID = new Guid(jsonReader.ReadAsString()); }
					else if (curProp.Equals("HostilityConditionals"))	// ConditionalExpression
					{	mHostilityConditionals = Onyx.GameDataObject.ParseConditional(jsonReader); }
				}
				else if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.EndObject)
				{
					// Stopping on EndObject leaves the reader on this object's closing brace, so
					// the caller resumes after it.
					break;
				}
			}
		}
		#endregion // GameDataStructure

		#region Private Members
		private ShipCaptainGameData mCaptainReference;
		private Guid mCaptainReferenceID;
		private ConditionalExpression mHostilityConditionals;
		#endregion // Private Members
	}
}
