/*
 * Defines a change strength entry with reputation, disposition and relationship values, a display
 * name and a format string, all read from the ChangeStrengthComponent linked in
 * AssignComponentLinks. When no component is attached, that link falls back to
 * ChangeStrengthComponent.Empty. The class also implements IDisplayName, answering GetName with
 * the component's display string.
 */
using Onyx;
using UnityEngine;

namespace Game.GameData
{
	public class ChangeStrengthGameData : GameDataObject
		, IDisplayName
	{
		public const string DataTypeID = "32e5c672-85db-423f-b363-71c8a08674fc";
		public const string BundleName = "factions";
		
		private static ChangeStrengthGameData s_empty;
		public static ChangeStrengthGameData Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new ChangeStrengthGameData();
					
					s_empty.InitEmptyGameDataObject();
				}
				
				return s_empty;
			}
		}
		
		public ChangeStrengthComponent ChangeStrengthComponent { get; private set; }
		/// <summary>
		/// These are three separate integers read from the component; this class does not combine
		/// or bound them.
		/// </summary>
		public int ReputationValue		{ get { return ChangeStrengthComponent.ReputationValue; } }	
		public int DispositionValue		{ get { return ChangeStrengthComponent.DispositionValue; } }	
		public int RelationshipValue		{ get { return ChangeStrengthComponent.RelationshipValue; } }	
		public int DisplayName		{ get {	return ChangeStrengthComponent.DisplayName; } }	
		public string GetDisplayName ()
		{
			return ChangeStrengthComponent.GetDisplayName();
		}
		
		public string GetDisplayName (Gender gender)
		{
			return ChangeStrengthComponent.GetDisplayName(gender);
		}
		
		/// <summary>
		/// FormatString mirrors DisplayName: an int value, with string getters that optionally take
		/// a gender.
		/// </summary>
		public int FormatString		{ get {	return ChangeStrengthComponent.FormatString; } }	
		public string GetFormatString ()
		{
			return ChangeStrengthComponent.GetFormatString();
		}
		
		public string GetFormatString (Gender gender)
		{
			return ChangeStrengthComponent.GetFormatString(gender);
		}
		
		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();
		
			ChangeStrengthComponent = GetComponent(typeof(ChangeStrengthComponent)) as ChangeStrengthComponent;
			if (ChangeStrengthComponent == null)
			{
				ChangeStrengthComponent = Game.GameData.ChangeStrengthComponent.Empty;
			}
		}
		
		/// <summary>
		/// Gives the same result as GetDisplayName(gender); both end at the component's string
		/// lookup.
		/// </summary>
		public string GetName(Gender gender)
		{
			return GetDisplayName(gender);
		}
		
	}
}
