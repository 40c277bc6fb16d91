/*
 * Describes a challenge. It holds a display name and description, the conditions that complete it,
 * when those conditions are checked and how they combine, plus bonus points, a hidden flag and an
 * icon. ChallengeGameData forwards each of these to the ChallengeComponent linked in
 * AssignComponentLinks. ChallengeGameDataReference resolves the object by ID through
 * ResourceManager on first use and exposes the same forwarders. The reference declares two
 * accepted data type IDs rather than one.
 */
using System;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
	public class ChallengeGameData : GameDataObject
	{
		public const string DataTypeID = "2c81ed6a-eb31-4916-9295-e0d7a2bc7141";
		public const string BundleName = "gui";
		
		private static ChallengeGameData s_empty;
		public static ChallengeGameData Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new ChallengeGameData();
					
					s_empty.InitEmptyGameDataObject();
				}
				
				return s_empty;
			}
		}
		
		public ChallengeComponent ChallengeComponent { get; private set; }
		/// <summary>
		/// The int properties are the stored values, and the Get methods return strings from the
		/// component. The Gender overloads pass the gender through.
		/// </summary>
		public int DisplayName		{ get {	return ChallengeComponent.DisplayName; } }	
		public string GetDisplayName ()
		{
			return ChallengeComponent.GetDisplayName();
		}
		
		public string GetDisplayName (Gender gender)
		{
			return ChallengeComponent.GetDisplayName(gender);
		}
		
		public int DisplayDescription		{ get {	return ChallengeComponent.DisplayDescription; } }	
		public string GetDisplayDescription ()
		{
			return ChallengeComponent.GetDisplayDescription();
		}
		
		public string GetDisplayDescription (Gender gender)
		{
			return ChallengeComponent.GetDisplayDescription(gender);
		}
		
		public AchievementCheckFlag WhenToCheckFlag		{ get { return ChallengeComponent.WhenToCheckFlag; } }	
		/// <summary>
		/// Conditions and ConditionLogicalOperator are handed out as stored. How the operator
		/// combines the conditions is decided by whatever code evaluates them, not here.
		/// </summary>
		public AchievementCondition[] Conditions		{ get { return ChallengeComponent.Conditions; } }	
		public LogicalOperator ConditionLogicalOperator		{ get { return ChallengeComponent.ConditionLogicalOperator; } }	
		public int NewGameBonusPoints		{ get {	return ChallengeComponent.NewGameBonusPoints; } }	
		public bool Hidden		{ get {	return ChallengeComponent.Hidden; } }	
		public string Icon		{ get {	return ChallengeComponent.Icon; } }	
		
		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();
		
			// With no component attached, every forwarder in this class reads from
			// ChallengeComponent.Empty.
			ChallengeComponent = GetComponent(typeof(ChallengeComponent)) as ChallengeComponent;
			if (ChallengeComponent == null)
			{
				ChallengeComponent = Game.GameData.ChallengeComponent.Empty;
			}
		}
	}
	
	
	[System.Serializable]
	public class ChallengeGameDataReference : GameDataReference
	{
		public override System.Guid[] GetDataTypes()
		{
			return s_dataTypeIDs;
		}
		
		/// <summary>
		/// The first entry equals DataTypeID; the second is listed alongside it and has no label
		/// here.
		/// </summary>
		private static System.Guid[] s_dataTypeIDs =
		{
			new System.Guid("2c81ed6a-eb31-4916-9295-e0d7a2bc7141"),		// Challenge GameData
			new System.Guid("577d44df-190b-429f-a21d-d667f1e120a7")
		};
		
		private ChallengeGameData m_data;
		public ChallengeGameData Data
		{
			get
			{
				if (m_data != null)
				{
						return m_data;
				}
				
				AssignReference();
				
				return m_data;
			}
		}
		
		protected override GameDataObject GetGameDataObject()
		{
			return Data;
		}
		
		public override void AssignReference()
		{
			base.AssignReference();
			
			// Whichever ID matched, the as-cast drops any object that is not a ChallengeGameData,
			// and the Empty fallback below takes over.
			m_data = ResourceManager.GetGameDataObject(ID) as ChallengeGameData;
			
			if (m_data == null)
			{
				m_data = ChallengeGameData.Empty;
				
				if (Application.isPlaying == true)
				{
					ID = System.Guid.Empty;
				}
			}
		}
		
		public ChallengeComponent ChallengeComponent { get { if (m_data != null) { return m_data.ChallengeComponent; } else { AssignReference(); return m_data.ChallengeComponent; } } }
		public int DisplayName		{ get {	return ChallengeComponent.DisplayName; } }	
		public string GetDisplayName ()
		{
			return ChallengeComponent.GetDisplayName();
		}
		
		public string GetDisplayName (Gender gender)
		{
			return ChallengeComponent.GetDisplayName(gender);
		}
		
		public int DisplayDescription		{ get {	return ChallengeComponent.DisplayDescription; } }	
		public string GetDisplayDescription ()
		{
			return ChallengeComponent.GetDisplayDescription();
		}
		
		public string GetDisplayDescription (Gender gender)
		{
			return ChallengeComponent.GetDisplayDescription(gender);
		}
		
		public AchievementCheckFlag WhenToCheckFlag		{ get { return ChallengeComponent.WhenToCheckFlag; } }	
		public AchievementCondition[] Conditions		{ get { return ChallengeComponent.Conditions; } }	
		public LogicalOperator ConditionLogicalOperator		{ get { return ChallengeComponent.ConditionLogicalOperator; } }	
		public int NewGameBonusPoints		{ get {	return ChallengeComponent.NewGameBonusPoints; } }	
		public bool Hidden		{ get {	return ChallengeComponent.Hidden; } }	
		public string Icon		{ get {	return ChallengeComponent.Icon; } }	
	}
}
