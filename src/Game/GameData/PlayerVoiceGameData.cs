/*
 * Wraps a player voice record and exposes its display name, its linked speaker record and that
 * record's ID, and a flow-chart conditional expression, all read from the voice component.
 * AssignComponentLinks must run before any of these are read, because the component property is
 * null until then. Afterwards it holds either the record's component or the shared empty one.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;
using OEIFormats.FlowCharts;
using Onyx;



namespace Game.GameData
{
	public class PlayerVoiceGameData : Onyx.GameDataObject
	{
		public const string DataTypeID = "0191298e-dc38-426f-b30a-431eefcf9a13";
		public const string BundleName = "characters";

		private static PlayerVoiceGameData s_empty = null;
		public PlayerVoiceGameData()
		{
		}
		
		public static PlayerVoiceGameData Empty
		{
			get
			{
				// Created on the first request, then shared by every fallback.
				if(PlayerVoiceGameData.s_empty == null)
				{
					PlayerVoiceGameData.s_empty = new PlayerVoiceGameData();
					PlayerVoiceGameData.s_empty.InitEmptyGameDataObject();
				}
				
				return PlayerVoiceGameData.s_empty;
			}
		}
		
		public PlayerVoiceComponent PlayerVoiceComponent
		{
			get;
			private set;
		}



        
        /// <summary>
        /// An int on the component; the text itself comes from the GetDisplayName overloads, with
        /// or without a gender.
        /// </summary>
        public int  DisplayName
        {
            get 
			{
                return PlayerVoiceComponent.DisplayName;
            }
        }
        
        public string  GetDisplayName()
        {
            return PlayerVoiceComponent.GetDisplayName();
        }
        
        public string GetDisplayName(Game.GameData.Gender gender)
        {
            return PlayerVoiceComponent.GetDisplayName(gender);
        }
        
        
        /// <summary>
        /// The linked speaker record; SpeakerReferenceID below gives its ID from the same
        /// component.
        /// </summary>
        public SpeakerGameData SpeakerReference
        {
            get 
			{
                return PlayerVoiceComponent.SpeakerReference;
            }
        }
		
		
		public System.Guid SpeakerReferenceID
		{
			get
			{
			    return PlayerVoiceComponent.SpeakerReferenceID;
			}
		}
		
		
        
        /// <summary>
        /// The conditions are handed on as a ConditionalExpression; this wrapper does not evaluate
        /// them.
        /// </summary>
        public OEIFormats.FlowCharts.ConditionalExpression Conditionals
        {
            get 
			{
                return PlayerVoiceComponent.Conditionals;
            }
        }
        

		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();

			this.PlayerVoiceComponent = GetComponent(typeof(PlayerVoiceComponent)) as PlayerVoiceComponent;
			if (this.PlayerVoiceComponent == null)
			  	this.PlayerVoiceComponent = PlayerVoiceComponent.Empty;
		}
	}
}
