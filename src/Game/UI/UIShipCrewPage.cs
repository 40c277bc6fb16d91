/*
 * Runs the ship crew page: on enable it fills the captain portrait and hides the hover tooltip,
 * and TryShowTooltip places that tooltip at the mouse for a hovered member. The tooltip is hidden
 * again on disable or through HideTooltip.
 */
using Onyx;
using System.Linq;
using UnityEngine;

namespace Game.UI
{
    public class UIShipCrewPage : OnyxBehavior
    {
        [Tooltip("Object root that displays the player character in the captain position.")]
        public GameObject PlayerPortraitObject;

        [Tooltip( "Object root that displays tooltip information about a hovered crew member." )]
        public GameObject CrewTooltipObject;

        #region OnyxBehavior

        protected override void OnyxEnable()
        {
            base.OnyxEnable();
            if (PlayerPortraitObject)
            {
                var captain = Game.ShipManager.Instance.GetActivePlayerShip().GetCrewMembers(Game.GameData.ShipCrewJobType.Captain).FirstOrDefault();
                var portraitSelectable = PlayerPortraitObject.GetComponent<ISelectAnObjectMutable<ShipCrewMember>>();
                // The captain goes in only when the portrait holds no selection yet, so an
                // existing selection is kept; a ship without a captain leaves it empty.
                if (captain != null && portraitSelectable != null && portraitSelectable.SelectedObject == null)
                {
                    portraitSelectable.SelectedObject = captain;
                }
            }

            if (CrewTooltipObject != null)
            {
                CrewTooltipObject.SetActive(false);
            }
        }

        protected override void OnyxDisable()
        {
            base.OnyxDisable();
            if (CrewTooltipObject != null)
            {
                CrewTooltipObject.SetActive(false);
            }
        }

        #endregion

        public void TryShowTooltip( ShipCrewMember crewMember )
        {
            // Does nothing while the tooltip is already showing, so repeated hover calls keep the
            // first member and position until HideTooltip runs.
            if( CrewTooltipObject != null && crewMember != null && !CrewTooltipObject.activeInHierarchy )
            {
                CrewTooltipObject.SetActive( true );

                ISelectAnObjectMutable<ShipCrewMember> selectable = CrewTooltipObject.GetComponent<ISelectAnObjectMutable<ShipCrewMember>>();
                if( selectable != null )
                {
                    selectable.SelectedObject = crewMember;
                }

                UIAnchor anchor = CrewTooltipObject.GetComponent<UIAnchor>();
                if( anchor != null )
                {
                    // Clear target widget
                    anchor.WidgetContainer = null;
                    // With the NGUI anchor cleared and disabled it no longer positions the tooltip
                    // against a widget, so the mouse placement below holds.
                    anchor.enabled = false;

                    // Find mouse position
                    Camera cam = InGameUIManager.NGUICamera;
                    Vector3 mouseWorldPos = cam.ScreenToWorldPoint( GameInput.MousePosition );
                    // The mouse is converted to world space with the NGUI camera; only x and y are
                    // used, keeping the tooltip's own z until the depth step below.
                    Vector3 pos = new Vector3( mouseWorldPos.x, mouseWorldPos.y, CrewTooltipObject.transform.position.z );
                    anchor.transform.position = pos;

                    // Ensure top ranking depth position so tooltip is always above
                    Vector3 newHoverPosition = CrewTooltipObject.transform.position;
                    newHoverPosition.z = UIWindowManager.Instance.NextMessageBoxDepth();
                    CrewTooltipObject.transform.position = newHoverPosition;
                }
            }
        }

        public void HideTooltip()
        {
            if( CrewTooltipObject )
            {
                CrewTooltipObject.SetActive( false );
            }
        }
    }
}
