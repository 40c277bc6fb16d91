/*
 * Selects a PartyMemberData and also exposes it as a CompanionGameData selection, so companion
 * listeners can read the same selector.
 */
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI
{
	/// <summary>
	/// A receiver that receives a <see cref="PartyMemberData"/> selection.
	/// </summary>
	[ClassTooltip("Component that receives a PartyMemberData selection.")]
	public class UIPartyMemberDataSelector : UISelectAnObject<PartyMemberData>, ISelectAnObject<CompanionGameData>
	{

		private OnyxEvent m_onSelectedObjectChanged = new OnyxEvent();

		CompanionGameData ISelectAnObject<CompanionGameData>.SelectedObject 
		{ 
			get 
			{
				// Resolves the companion through the member's reference guid; with no selection it
				// returns null.
				return SelectedObject != null ? CompanionManager.GetCompanionData(SelectedObject.PartyMemberReferenceGuid) : null;
			} 
		}

		/// <summary>
		/// Forwards to the base selector's event, so both selection views notify together.
		/// </summary>
		OnyxEvent ISelectAnObject<CompanionGameData>.OnSelectedObjectChanged {  get { return OnSelectedObjectChanged; } }
	}
}
