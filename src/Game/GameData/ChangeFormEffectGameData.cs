/*
 * Describes a status effect that changes a character's form. It covers a new appearance, temporary
 * abilities and equipment, whether existing equipment is removed, an animation stance variation,
 * an animation controller and animation audio. ChangeFormEffectGameData extends
 * StatusEffectGameData and adds its own ChangeFormEffectComponent in AssignComponentLinks, after
 * the base linking. ChangeFormEffectGameDataReference resolves the object by ID and converts
 * implicitly to it. It forwards both the inherited StatusEffectComponent and the form-change
 * fields.
 */
using System;
using System.Collections.Generic;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
	public class ChangeFormEffectGameData : StatusEffectGameData
	{
		public const string DataTypeID = "8f5c4bc3-feb8-4194-b8d3-dcaade727cc8";
		public const string BundleName = "statuseffects";
		
		private static ChangeFormEffectGameData s_empty;
		public static ChangeFormEffectGameData Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new ChangeFormEffectGameData();
					
					s_empty.InitEmptyGameDataObject();
				}
				
				return s_empty;
			}
		}
		
		public ChangeFormEffectComponent ChangeFormEffectComponent { get; private set; }
		public string NewFormAppearance		{ get { return ChangeFormEffectComponent.NewFormAppearance; } }	
		public List<GenericAbilityGameData> TempAbilities		{ get { return ChangeFormEffectComponent.TempAbilities; } }	
		public bool RemoveEquipment		{ get {	return ChangeFormEffectComponent.RemoveEquipment; } }	
		public List<EquippableGameData> TempEquipment		{ get { return ChangeFormEffectComponent.TempEquipment; } }	
		/// <summary>
		/// FormVariation and FormVariationID come as a pair: a linked data object and its ID.
		/// AnimationAudio and AnimationAudioID form the same kind of pair. Both halves are read
		/// from the component, and this class does not check that they agree.
		/// </summary>
		public AnimationStanceGameData FormVariation		{ get { return ChangeFormEffectComponent.FormVariation; } }	
		public System.Guid FormVariationID		{ get {	return ChangeFormEffectComponent.FormVariationID; } }	
		public string AnimationController		{ get { return ChangeFormEffectComponent.AnimationController; } }	
		public AnimationAudioEventListGameData AnimationAudio		{ get { return ChangeFormEffectComponent.AnimationAudio; } }	
		public System.Guid AnimationAudioID		{ get {	return ChangeFormEffectComponent.AnimationAudioID; } }	
		
		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();
		
			// Runs after the base class's linking. A missing form-change component falls back to
			// ChangeFormEffectComponent.Empty, so the forwarders above never read a null link once
			// this has run.
			ChangeFormEffectComponent = GetComponent(typeof(ChangeFormEffectComponent)) as ChangeFormEffectComponent;
			if (ChangeFormEffectComponent == null)
			{
				ChangeFormEffectComponent = Game.GameData.ChangeFormEffectComponent.Empty;
			}
		}
	}
	
	
	[System.Serializable]
	public class ChangeFormEffectGameDataReference : GameDataReference
	{
		public override System.Guid[] GetDataTypes()
		{
			return s_dataTypeIDs;
		}
		
		private static System.Guid[] s_dataTypeIDs =
		{
			new System.Guid("8f5c4bc3-feb8-4194-b8d3-dcaade727cc8")		// ChangeFormEffect GameData
		};
		
		private ChangeFormEffectGameData m_data;
		public ChangeFormEffectGameData Data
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
		
		/// <summary>
		/// Lets a reference be passed where ChangeFormEffectGameData is expected. The conversion
		/// reads Data, so it resolves the reference if needed; a null reference throws
		/// NullReferenceException.
		/// </summary>
		public static implicit operator ChangeFormEffectGameData(ChangeFormEffectGameDataReference reference)
		{
			return reference.Data;
		}
		
		public override void AssignReference()
		{
			base.AssignReference();
			
			m_data = ResourceManager.GetGameDataObject(ID) as ChangeFormEffectGameData;
			
			if (m_data == null)
			{
				m_data = ChangeFormEffectGameData.Empty;
				
				if (Application.isPlaying == true)
				{
					ID = System.Guid.Empty;
				}
			}
		}
		
		/// <summary>
		/// StatusEffectComponent comes from the base status effect data. It resolves m_data the
		/// same way as the form-change component property below.
		/// </summary>
		public StatusEffectComponent StatusEffectComponent { get { if (m_data != null) { return m_data.StatusEffectComponent; } else { AssignReference(); return m_data.StatusEffectComponent; } } }
		public ChangeFormEffectComponent ChangeFormEffectComponent { get { if (m_data != null) { return m_data.ChangeFormEffectComponent; } else { AssignReference(); return m_data.ChangeFormEffectComponent; } } }
		public string NewFormAppearance		{ get { return ChangeFormEffectComponent.NewFormAppearance; } }	
		public List<GenericAbilityGameData> TempAbilities		{ get { return ChangeFormEffectComponent.TempAbilities; } }	
		public bool RemoveEquipment		{ get {	return ChangeFormEffectComponent.RemoveEquipment; } }	
		public List<EquippableGameData> TempEquipment		{ get { return ChangeFormEffectComponent.TempEquipment; } }	
		public AnimationStanceGameData FormVariation		{ get { return ChangeFormEffectComponent.FormVariation; } }	
		public System.Guid FormVariationID		{ get {	return ChangeFormEffectComponent.FormVariationID; } }	
		public string AnimationController		{ get { return ChangeFormEffectComponent.AnimationController; } }	
		public AnimationAudioEventListGameData AnimationAudio		{ get { return ChangeFormEffectComponent.AnimationAudio; } }	
		public System.Guid AnimationAudioID		{ get {	return ChangeFormEffectComponent.AnimationAudioID; } }	
	}
}
