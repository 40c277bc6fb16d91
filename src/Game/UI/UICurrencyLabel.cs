/*
 * Shows a money amount in a TextMeshPro label, following either the player's inventory or one
 * vendor set by SetVendor. Awake defaults to the player, and Update rewrites the text only when
 * the amount changes.
 */
using UnityEngine;
using Onyx;

namespace Game.UI
{
	[RequireComponent(typeof (TMPro.TextMeshPro))]
	public class UICurrencyLabel : MonoBehaviour
	{
	    private TMPro.TextMeshPro m_Label;

		/// <summary>
		/// Starts at -1 so the first Update writes the text even when the amount is 0.
		/// </summary>
		private OnyxInt m_LastValue = -1;
	    private bool m_TrackPlayer = false;
	    private Vendor m_trackVendor = null;

	    void Awake ()
	    {
	        m_Label = GetComponent<TMPro.TextMeshPro> ();
	        if (m_trackVendor == null)
	        {
	            SetPlayer ();
	        }
	    }

	    void Update ()
	    {
	        // Stays 0 when the player or inventory is missing, so the label shows zero.
	        var amount = (OnyxInt) 0;
	        if (m_trackVendor != null)
	        {
	            amount = m_trackVendor.Money;
	        }
	        else
	        {
	            if (m_TrackPlayer && GameState.PlayerCharacter && GameState.PlayerCharacter.Inventory)
	            {
	                amount = GameState.PlayerCharacter.Inventory.Money;
	            }
	        }
			
			if (amount != m_LastValue)
			{
				m_Label.text = GuiStringTable.FormatMoney (amount);
				m_LastValue = amount;
			}
	    }

	    public void SetPlayer ()
	    {
	        m_TrackPlayer = true;
	        m_trackVendor = null;
	    }

	    public void SetVendor (Vendor vendor)
	    {
	        m_TrackPlayer = false;
	        m_trackVendor = vendor;
	    }
	}
}
