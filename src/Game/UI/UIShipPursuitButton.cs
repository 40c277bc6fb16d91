/*
 * Pursuit choice button holding its action type, an inspector number, difficulty and tooltip
 * labels, and an object to display when its info is empty, together with fixed start node numbers
 * and guids.
 */
using System;
using Game.GameData;
using JetBrains.Annotations;
using TMPro;
using UnityEngine;

namespace Game.UI
{
	[Serializable]
	[UsedImplicitly]
	[RequireComponent( typeof( UIMultiSpriteImageButton ) )]
	public class UIShipPursuitButton : Onyx.OnyxBehavior
	{
		/// <summary>
		/// None (0) is the value UIShipPursuitManager resets its last selected action to each time
		/// the window is shown.
		/// </summary>
		public enum PursuitButtonType
		{
			None			= 0x00,
			//Pursuant Actions
			Parley			= 0x01,
			Board			= 0x02,
			NavalCombat		= 0x03,
			AttemptToFlee	= 0x04,
			//Pursued Actions
			Surrender 		= 0x05,
			Intimidate		= 0x06,
			Leave			= 0x07,
		};

		[UnityEngine.SerializeField] private PursuitButtonType m_Type;
		[UnityEngine.SerializeField] private int m_number;
		[UnityEngine.SerializeField] private TextMeshPro m_difficultyInfoLabel;
		[UnityEngine.SerializeField] private TextMeshPro m_toolTipLabel;
		[UnityEngine.SerializeField]private UnityEngine.GameObject m_goToDisplayWhenInfoEmpty;
		private const int NavalCombatStartNode = 95;
		private const int MerchantCombatStartNode = 8;
		
		private UIMultiSpriteImageButton m_button;
		private UnityEngine.Color m_defaultColor;
		
		private static Guid StoreGuid = new Guid( "e5ba7105-c251-4191-bc2b-9a7d7f8a3c32" );
		private static Guid SlaverGuid = new Guid( "e5ba7105-2931-48ab-8fd0-10af9b69cb9e" );
		private static Guid GlobalScriptShipDefeatedGuid = new Guid( "017206ee-d07f-43b1-8bdc-69f61f1941de" );
	}

}
