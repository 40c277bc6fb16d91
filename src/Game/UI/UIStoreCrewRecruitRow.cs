/*
 * One recruitable crew row. It holds a crew member and exposes it both as itself and as its
 * character stats through two selection interfaces, triggering both change events on every
 * assignment so that listeners of either refresh. Clicking hire asks the player to confirm the
 * price, or shows a notice if they can't afford it. Accepting cancels the store's pending
 * transaction, adds the crew member to the player's inventory as an item, charges the hire cost
 * and refreshes the parent page.
 */
using Onyx;
using UnityEngine;

namespace Game.UI
{
	public class UIStoreCrewRecruitRow : OnyxBehavior, ISelectAnObject< GameData.ShipCrewMemberData >, ISelectAnObject< GameData.CharacterStatsGameData >
	{
		[SerializeField]	private UIMultiSpriteImageButton				m_hireButton; 

		// Privates

		GameData.ShipCrewMemberData										m_crewMember;

		private OnyxEvent												m_onSelectedObjectChanged = new OnyxEvent();
		private OnyxEvent												m_onSelectedDataObjectChanged = new OnyxEvent();

		// Interface - ISelectAnObject

		public GameData.ShipCrewMemberData		SelectedObject
		{
			get { return m_crewMember; }
			set 
			{ 
				m_crewMember = value;
				m_onSelectedObjectChanged.Trigger();
				m_onSelectedDataObjectChanged.Trigger();
			}
		}

		public OnyxEvent		OnSelectedObjectChanged
		{
			get { return m_onSelectedObjectChanged; }
		}

		GameData.CharacterStatsGameData	ISelectAnObject<GameData.CharacterStatsGameData>.SelectedObject
		{
			// Reads through SelectedObject, so a crew member must be set first.
			get { return SelectedObject.CharacterStats; }
		}

		OnyxEvent ISelectAnObject<GameData.CharacterStatsGameData>.OnSelectedObjectChanged
		{
			get { return m_onSelectedDataObjectChanged; }
		}

		// OnyxBehavior

		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			m_hireButton.onClick += OnHireClick;
		}

		// Privates

		private void		OnHireClick( GameObject sender )
		{
			if ( CanAfford() )
			{
				UIMessageBox messageBox = UIWindowManager.ShowMessageBox( UIMessageBox.ButtonStyle.AcceptCancel, string.Empty, StringUtility.Format( GuiStringTable.GetText( 3385 ), m_crewMember.CharacterStats.GetDisplayName(), StringUtility.Format( GuiStringTable.GetText(294), IntUtils.ToStringObfuscate( Cost() ) ) ) );
				// Hiring happens only from the confirmation's affirmative callback; cancelling
				// leaves money and inventory untouched.
				messageBox.OnDialogAffirmative += OnAcceptHire;
			}
			else
			{
				UIWindowManager.ShowMessageBox( UIMessageBox.ButtonStyle.Ok, GuiStringTable.GetText(721), GuiStringTable.Format( 3387, m_crewMember.CharacterStats.GetDisplayName() ) );
			}
		}

		private void		OnAcceptHire( UIMessageBox sender )
		{
			UISingletonHudWindow<UIStoreManager>.Instance.CancelTransaction();

			PlayerInventory playerInventory = GameState.PlayerCharacter.Inventory;
			if ( playerInventory )
			{
				playerInventory.AddItem( ItemManager.Allocate( m_crewMember, false ) );
				playerInventory.Money -= Cost();
			}
			// The page refresh runs even when there is no inventory.
			GetComponentInParent< UIStoreCrewRecruitPage >().RefreshItems();
		}

		public int			Cost()
		{
			return m_crewMember.HireCost;
		}

		public bool			CanAfford()
		{
			return GameState.PlayerCharacter.CanAfford( Cost() );
		}

		public void		HideIfRecruited()
		{
			if ( Onyx.SingletonBehavior<ShipCrewManager>.Instance.HasBeenRecruited( m_crewMember ) )
			{
				gameObject.SetActive( false );
			}
		}
	}

} // Game.UI
