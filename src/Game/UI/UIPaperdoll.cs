/*
 * Displays the shared paperdoll render of the selected party member in a UI texture, and rotates
 * it when the collider is dragged. A static list tracks enabled instances, so the paperdoll camera
 * is turned off only when the last one is disabled. Showing waits at least one frame after
 * enabling, and also until the party member's paperdoll stops regenerating.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.UI
{
    public class UIPaperdoll : UIParentSelectorListener<CharacterStats>
    {
        [SerializeField] private UITexture m_texture;
        [SerializeField] private GameObject m_collider;

        private int m_framesUntilShow;
        private bool m_shown;

        private static List<UIPaperdoll> s_instances = new List<UIPaperdoll>();

        public UIWidget Widget
        {
            get { return m_texture; }
        }

        protected override void OnyxEnable()
        {
            base.OnyxEnable();
            s_instances.Add(this);
            // A value of 1 means the first Update only counts down, so the earliest check happens
            // on the second Update after enabling.
            m_framesUntilShow = 1;
            m_shown = false;
            UIEventListener.Get(m_collider).onDrag += OnDragPaperdoll;
        }

        protected override void OnyxDisable()
        {
            base.OnyxDisable();
            s_instances.Remove(this);
            if (s_instances.Count <= 0)
            {
                Paperdoll.DisableCamera();
            }
            UIEventListener.Get(m_collider).onDrag -= OnDragPaperdoll;
        }

        protected override void OnyxUpdate()
        {	
            base.OnyxUpdate();
            if (m_framesUntilShow > 0)
            {
                m_framesUntilShow--;
            }
            else if (!m_shown)
            {
                PartyMember member = ComponentUtils.GetComponent<PartyMember>(ParentSelector.SelectedObject);
                // Keeps polling each frame until a party member is selected and its paperdoll has
                // finished regenerating.
                if (member != null && !member.PaperdollCharacter.IsRegenerating())
                {
                    HandleNowShown();
                }
            }
        }

        private void HandleNowShown()
        {
            // A failure while creating the camera is logged and the method carries on, so the
            // texture is still assigned and m_shown is still set.
            try
            {
                if (Paperdoll.Instance == null)
                {
                    Paperdoll.CreateCameraInventory();
                    Paperdoll.SetRenderSize(new Rect(0, 0,
                                                     m_texture.transform.localScale.x,
                                                     m_texture.transform.localScale.y));
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e, this);
            }

            // Reapplies the current selection so the paperdoll shows the right character now that
            // the camera exists.
            NotifySelectionChanged(ParentSelector.SelectedObject);

            m_texture.mainTexture = Paperdoll.RenderImage;
            m_shown = true;
        }

        private void OnDragPaperdoll(GameObject sender, Vector2 disp)
        {
            const float ROTATIONS_PER_PX = 0.5f;
            // Rotation is 0.5 per pixel of horizontal drag; vertical movement is ignored.
            Paperdoll.Rotate(disp.x * ROTATIONS_PER_PX);
        }

        protected override void NotifySelectionChanged(CharacterStats selection)
        {
            base.NotifySelectionChanged(selection);
            PartyMember partyMember = ComponentUtils.GetComponent<PartyMember>(selection);
            Paperdoll.SetPaperdollCharacter(partyMember == null ? null : partyMember.PaperdollCharacter);
        }
    }
}
