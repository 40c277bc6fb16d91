/*
 * Displays an equipped item's model on its owner character by moving the item's transform under a
 * skeleton bone, chosen from the equipment slot, weapon type, sheath state and cape visibility.
 * Initialize links any child Animator to the owner's animation player and attaches once with
 * first-time pivot nodes. It then activates the object, registers it with the owner's bone mapper
 * and launches on-equip effects before attaching again with the regular pivot nodes. Effects are
 * tracked in m_activeFX, which Clear ends and empties along with the bone mapping and the mesh
 * table. SetRenderingEnabled toggles the whole GameObject and, when enabling, copies the owner's
 * animator parameters onto the item's animator.
 */
using Game.GameData;
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// A class to handle rendering of an item and attaching to a location.
    /// </summary>
    public class ItemRenderer : Onyx.OnyxBehavior
    {
        /// <summary>
        /// A name of a bone attachment point on a character's skeleton.
        /// </summary>
        private const string PrimaryWeaponBone = "primaryWeapon";
        /// <summary>
        /// A name of a bone attachment point on a character's skeleton.
        /// </summary>
        private const string SecondaryWeaponBone = "secondaryWeapon";
        /// <summary>
        /// A name of a bone attachment point on a character's skeleton.
        /// </summary>
        private const string WeaponAttachmentBone = "h_weapon";
        /// <summary>
        /// A name of a bone attachment point on a character's skeleton.
        /// </summary>
        private const string SecondaryWeaponAttachmentBone = "a_weapon";
        /// <summary>
        /// A name of a bone attachment point on a character's skeleton.
        /// </summary>
        private const string PrimaryScabbardBone = "primaryScabbard";
        /// <summary>
        /// A name of a bone attachment point on a character's skeleton.
        /// </summary>
        private const string SecondaryScabbardBone = "secondaryScabbard";
        /// <summary>
        /// A name of a bone attachment point on a character's skeleton.
        /// </summary>
        private const string BackScabbardBone = "backScabbard";
        /// <summary>
        /// A name of a bone attachment point on a character's skeleton.
        /// </summary>
        private const string BackScabbardCapeBone = "backScabbard_cape";
        /// <summary>
        /// A name of a bone attachment point on a character's skeleton.
        /// </summary>
        private const string ShieldBone = "LeftForeArm_Att";
        /// <summary>
        /// A name of a bone attachment point on a character's skeleton.
        /// </summary>
        private const string ShieldAttachmentBone = "l_foreArmWeapon";
        /// <summary>
        /// A name of a bone attachment point on a character's skeleton.
        /// </summary>
        private const string NeckBone = "Spine2";
        /// <summary>
        /// The parent item that this attachment belongs to.
        /// </summary>
        private Equippable m_parentItem = null;

        /// <summary>
        /// Are we currently rendering?
        /// </summary>
        public bool RenderingEnabled { get; private set; } = false;

        /// <summary>
        /// Does this item get tied to the character animation? (i.e. accessories)
        /// </summary>
        private bool m_isAccessory = false;

        /// <summary>
        /// Animator to mirror the NPC animation for weapon animations.
        /// </summary>
        private Animator m_weaponAnimator = null;

        /// <summary>
        /// List of vfx meshes to replace
        /// </summary>
        private Dictionary<EffectMeshType, string> m_vfxMeshes = null;

        /// <summary>
        /// VFX Modifiers to apply
        /// </summary>
        private VisualEffectModifiersGameData m_vfxModifiers = null;

        /// <summary>
        /// The list of any active FX
        /// </summary>
        private List<GameObject> m_activeFX = new List<GameObject>();

        /// <summary>
        /// Initialize the renderer for the given item and attach it to its owner's equipment slot.
        /// </summary>
        /// <param name="parentItem">The root, ultimate parent item that owns this item.</param>
        /// <param name="isAccessory">Whether the item is attached as an accessory.</param>
        public bool Initialize(Equippable parentItem, [Onyx.Optional] bool isAccessory = false)
        {
            // m_parentItem has to be set first, because every later step, including AttachToSlot
            // and SetRenderingEnabled, reaches the owner and its equipment through it.
            m_parentItem = parentItem;
            // The accessory flag only matters for Weapon items: AttachToSlot then routes them to
            // scabbard bones exactly as if they were sheathed.
            m_isAccessory = isAccessory;

            // Hook up weapon animation.
            AnimationController animController = m_parentItem.EquippedOwner.GetComponent<AnimationController>();
            // Without an AnimationController on the owner no animator is linked and
            // m_weaponAnimator stays null, so SetRenderingEnabled never copies parameters for this
            // item.
            if (animController)
            {
                // Only the first Animator found in the item's hierarchy is linked; Clear looks it
                // up the same way to unregister it.
                m_weaponAnimator = GetComponentInChildren<Animator>();
                if (m_weaponAnimator)
                {
                    // Registering the item's animator with the owner's animation player lets the
                    // item mirror the character's animation; Clear removes the same registration.
                    animController.AnimPlayer.AddAttachment(m_weaponAnimator);
                    m_weaponAnimator.logWarnings = false;

                    if (Paperdoll.IsObjectPaperdoll(m_parentItem.EquippedOwner))
                    {
                        // UnscaledTime makes the item's animator ignore Time.timeScale, so a
                        // paperdoll weapon keeps animating while game time is scaled.
                        m_weaponAnimator.updateMode = AnimatorUpdateMode.UnscaledTime;
                    }
                }
            }

            // Attach to the given bone.
            if (!AttachToSlot(m_parentItem.EquippedOwner, m_parentItem.EquippedSlot, true))
            {
                // A failed first attach means no bone was found. The item is left as a child of
                // the owner at identity transform, and no bone mapping or effects are created.
                return false;
            }

            if (Paperdoll.IsObjectPaperdoll(m_parentItem.EquippedOwner))
            {
                Paperdoll.SetPaperdollLayer(gameObject, true);
            }

            // Activation must come before CreateBoneMapping, which returns early for an inactive
            // object; swapping these steps would leave the item out of the owner's bone mapping.
            SetRenderingEnabled(true);

            // Once the item is fully instantiated and active, then we can finally fully populate our mapping information.
            CreateBoneMapping();
            // Effects are launched only after activation and mapping, so they spawn on a live,
            // mapped object.
            ApplyVisualEffects();

            // Attach a second time with the regular attach points now that the item is fully set up.
            AttachToSlot(m_parentItem.EquippedOwner, m_parentItem.EquippedSlot);
            // The result of the second attach is not checked; success is reported as soon as the
            // first attach found a bone.
            return true;
        }

        /// <summary>
        /// Undoes Initialize. It unregisters the item's animator from the owner's animation player,
        /// ends every tracked effect, removes this object from the owner's bone mapping and empties
        /// the mesh table. Because SetVFXMeshes stores the caller's dictionary itself, that
        /// caller's dictionary is emptied too.
        /// </summary>
        public void Clear()
        {
            AnimationController animController = ComponentUtils.GetComponent<AnimationController>(m_parentItem.EquippedOwner);
            if (animController != null && animController.AnimPlayer != null)
            {
                Animator weaponAnimator = GetComponentInChildren<Animator>();
                if (weaponAnimator)
                {
                    animController.AnimPlayer.RemoveAttachment(weaponAnimator);
                }

            }

            // Every effect launched by ApplyVisualEffects, including those passed the list by the
            // item's mods, is ended here, so a later Initialize starts with an empty list.
            for (int i = 0; i < m_activeFX.Count; i++)
            {
                GameObject effect = m_activeFX[i];
                GameUtilities.EndVisualEffect(effect, 0f);
            }
            m_activeFX.Clear();

            // Remove ourselves from the bone mapping.
            AnimationBoneMapper mapper = null;
            if (m_parentItem != null && m_parentItem.EquippedOwner != null)
            {
                mapper = m_parentItem.EquippedOwner.GetComponent<AnimationBoneMapper>();
            }

            if (mapper != null)
            {
                mapper.ClearEquipmentMapping(gameObject);
            }

            if (m_vfxMeshes != null)
            {
                m_vfxMeshes.Clear();
            }
        }

        public void SetVFXMeshes(Dictionary<EffectMeshType, string> vfxMeshes)
        {
            // The reference is stored as-is, not copied, so later changes by the caller are seen
            // by GetVFXMeshName.
            m_vfxMeshes = vfxMeshes;
        }

        public string GetVFXMeshName(EffectMeshType meshType)
        {
            // With no table set the result is an empty string; with a table that lacks the key,
            // TryGetValue writes null, so callers can receive either.
            string name = string.Empty;
            if (m_vfxMeshes != null)
            {
                m_vfxMeshes.TryGetValue(meshType, out name);
            }

            return name;
        }

        public void SetVFXModifiers(VisualEffectModifiersGameData modifiers)
        {
            m_vfxModifiers = modifiers;
        }

        public VisualEffectModifiersGameData GetVFXModifiers()
        {
            return m_vfxModifiers;
        }

        public GameObject GetEquippedOwner()
        {
            // Valid only after Initialize, since m_parentItem is null until then.
            return m_parentItem.EquippedOwner;
        }

        /// <summary>
        /// Adds our local instance to the owner's bone mapping.
        /// </summary>
        private void CreateBoneMapping()
        {
            // Inactive items are never mapped. Initialize enables rendering just before calling
            // this, so the check passes on the normal path.
            if (!gameObject.activeSelf)
            {
                return;
            }

            AnimationBoneMapper mapper = m_parentItem.EquippedOwner.GetComponent<AnimationBoneMapper>();
            if (mapper != null)
            {
                mapper.AddEquipmentMapping(gameObject);
            }
        }

        private void ApplyVisualEffects()
        {
            // Reset all to initial emissive.
            GameUtilities.ApplyEmissiveColor(gameObject, new Color(0f, 0f, 0f, 0f), 0f);

            if (m_parentItem.OnEquipVisualEffects != null)
            {
                for (int i = 0; i < m_parentItem.OnEquipVisualEffects.Length; ++i)
                {
                    ItemVisualEffect effect = m_parentItem.OnEquipVisualEffects[i];
                    if (!string.IsNullOrEmpty(effect.VisualEffect))
                    {
                        // Each named effect is launched at the entry's attach point, optionally
                        // scaled to the character, and its objects go into m_activeFX so Clear can
                        // end them.
                        GameUtilities.LaunchFullItemEffect(effect.VisualEffect, gameObject, effect.AttachPoint, m_activeFX, effect.ScaleToCharacter);
                    }

                    // Entries with zero or negative glow scale leave the emissive as it is;
                    // positive ones apply their colour in array order.
                    if (effect.EmissiveGlowScale > 0f)
                    {
                        GameUtilities.ApplyEmissiveColor(gameObject, Onyx.ColorUtilities.Color(effect.EmissiveColor), effect.EmissiveGlowScale);
                    }
                }
            }

            // Item mod effects receive the same m_activeFX list that Clear later ends.
            m_parentItem.ApplyItemModEquipFX(gameObject, m_activeFX);
        }

        /// <summary>
        /// Reattaches the model to the current owning paperdoll simulator.
        /// </summary>
        public bool AttachToSlot(GameObject character, EquipmentSlot slot, bool firstTimeInitialize = false)
        {
            // By default the item hangs from the character root. If no bone name is chosen below,
            // it is placed there and hidden.
            Transform attachLocation = character.transform;
            Transform renderParent = transform;

            // boneName selects the bone on the character. attachNodeName and its fallback select a
            // node inside the item model that becomes the pivot placed exactly on that bone.
            string boneName = null;
            string attachNodeName = null;
            string fallbackAttachNodeName = null;
            bool shouldRender = true;
            // capeVisible is true only when the owner has a cape equipped and its NPCAppearance
            // reports the cape slot visible; back-mounted items then use BackScabbardCapeBone
            // instead of BackScabbardBone.
            bool capeVisible = false;

            Weapon weapon = m_parentItem as Weapon;
            ShieldComponent shieldComp = m_parentItem.GetShieldComponent();

            if (m_parentItem.OwnerEquipment.CurrentItems.Cape != null)
            {
                NPCAppearance appearance = m_parentItem.OwnerEquipment.GetComponent<NPCAppearance>();
                if (appearance && appearance.GetSlotVisibility(EquipmentSlot.Cape))
                {
                    capeVisible = true;
                }
            }

            bool hideWepOnScabbard = false;
            // Route accessories and sheathed weapons to their scabbard attach points.
            if (weapon != null && (m_isAccessory || weapon.IsSheathed))
            {
                // If we are attaching one of the main attach points for this, then use the more advanced attach points.
                attachNodeName = SecondaryWeaponAttachmentBone;
                // Sheathed weapons try SecondaryWeaponAttachmentBone as their pivot first and fall
                // back to WeaponAttachmentBone.
                fallbackAttachNodeName = WeaponAttachmentBone;

                // If we're a two handed weapon, we need to bin it on our back.
                hideWepOnScabbard = false;
                // The listed types, plus any weapon whose data sets ForceBackScabbard, are
                // sheathed on the back; all others use the scabbard of their slot. For example, a
                // sheathed GreatSword in the primary slot with a visible cape goes to
                // backScabbard_cape, and a sheathed unlisted type in the secondary slot goes to
                // secondaryScabbard. In any other slot boneName stays null and the item is hidden.
                switch (weapon.EquipmentType)
                {
                    case WeaponType.Pike:
                    case WeaponType.Quarterstaff:
                    case WeaponType.Spear:
                    case WeaponType.GreatSword:
                    case WeaponType.MorningStar:
                    case WeaponType.Estoc:
                    case WeaponType.HuntingBow:
                    case WeaponType.WarBow:
                    case WeaponType.Crossbow:
                    case WeaponType.Arbalest:
                    case WeaponType.Arquebus:
                    case WeaponType.Pollaxe:
                        hideWepOnScabbard = true;
                        break;
                }

                if (weapon.WeaponGameData.ForceBackScabbard)
                {
                    hideWepOnScabbard = true;
                }

                if (slot == EquipmentSlot.PrimaryWeapon)
                {
                    if (hideWepOnScabbard)
                    {
                        boneName = capeVisible ? BackScabbardCapeBone : BackScabbardBone;
                    }
                    else
                    {
                        boneName = PrimaryScabbardBone;
                    }
                }
                else if (slot == EquipmentSlot.SecondaryWeapon)
                {
                    if (hideWepOnScabbard)
                    {
                        boneName = capeVisible ? BackScabbardCapeBone : BackScabbardBone;
                    }
                    else
                    {
                        boneName = SecondaryScabbardBone;
                    }
                }
            }
            else if (shieldComp != null && m_parentItem.IsSheathed)
            {
                // A sheathed left-hand shield goes on the back, using the cape variant when the
                // cape is visible; any other sheathed shield goes to the secondary scabbard. Both
                // pivot on SecondaryWeaponAttachmentBone, or else ShieldAttachmentBone.
                if (shieldComp.AttachmentType == ShieldAttachmentType.Arm)
                {
                    boneName = capeVisible ? BackScabbardCapeBone : BackScabbardBone;
                }
                else
                {
                    boneName = SecondaryScabbardBone;
                }
                attachNodeName = SecondaryWeaponAttachmentBone;
                fallbackAttachNodeName = ShieldAttachmentBone;
            }
            else if (slot == EquipmentSlot.PrimaryWeapon)
            {
                boneName = PrimaryWeaponBone;
                // Only the first attach from Initialize uses SecondaryWeaponAttachmentBone as the
                // pivot; re-attaches use WeaponAttachmentBone, and this branch has no fallback
                // node.
                if (firstTimeInitialize)
                {
                    attachNodeName = SecondaryWeaponAttachmentBone;
                }
                else
                {
                    attachNodeName = WeaponAttachmentBone;
                }
                if (weapon != null)
                {
                    // Hunting and war bows are held on SecondaryWeaponBone even from the primary
                    // slot; crossbows and firearms keep the primary bone.
                    if (weapon.EquipmentType == WeaponType.HuntingBow || weapon.EquipmentType == WeaponType.WarBow)
                    {
                        boneName = SecondaryWeaponBone;
                    }
                }
            }
            else if (slot == EquipmentSlot.PrimaryProp)
            {
                // Props get no pivot node name, so no pivot is found and the item root itself sits
                // on the bone.
                boneName = PrimaryWeaponBone;
            }
            else if (slot == EquipmentSlot.SecondaryWeapon)
            {
                if (shieldComp != null && shieldComp.AttachmentType == ShieldAttachmentType.Arm)
                {
                    // An in-hand left-hand shield is placed on the forearm bone and pivots on
                    // ShieldAttachmentBone.
                    boneName = ShieldBone;
                    attachNodeName = ShieldAttachmentBone;
                }
                else
                {
                    boneName = SecondaryWeaponBone;
                    if (firstTimeInitialize)
                    {
                        attachNodeName = SecondaryWeaponAttachmentBone;
                    }
                    else
                    {
                        attachNodeName = WeaponAttachmentBone;
                    }

                    attachNodeName = WeaponAttachmentBone;
                }
            }
            else if (slot == EquipmentSlot.GrimoireOrTrinket)
            {
                // Trinkets hang from the secondary weapon bone. When the owner's equipment says
                // the grimoire should not be displayed, the item is still parented to the bone but
                // deactivated.
                boneName = SecondaryWeaponBone;
                if (firstTimeInitialize)
                {
                    attachNodeName = SecondaryWeaponAttachmentBone;
                }
                else
                {
                    attachNodeName = WeaponAttachmentBone;
                }

                if (!m_parentItem.OwnerEquipment.ShouldGrimoireBeDisplayed())
                {
                    shouldRender = false;
                }
            }
            else if (slot == EquipmentSlot.SecondaryProp)
            {
                boneName = SecondaryWeaponBone;
            }
            else if (slot == EquipmentSlot.Cape)
            {
                // Capes attach at NeckBone with no pivot node, so the item root sits directly on
                // that bone.
                boneName = NeckBone;
            }

            if (boneName != null)
            {
                AnimationController animController = character.GetComponent<AnimationController>();
                // Bone lookup only happens when the owner has an AnimationController. Without one,
                // attachLocation stays the character root even though a bone name was chosen.
                if (animController)
                {
                    // For use with paperdoll scaling, we try to use a scaled version first since we may be in such a situation.
                    Transform boneTransform = Onyx.AnimationUtils.GetBoneTransform(boneName + "Scaled", character.transform);
                    if (boneTransform == null)
                    {
                        boneTransform = Onyx.AnimationUtils.GetBoneTransform(boneName, character.transform);
                    }

                    if (boneTransform != null)
                    {
                        attachLocation = boneTransform;
                    }
                    else
                    {
                        // The humanoid fallback uses the right hand only for the primary weapon
                        // slot; every other slot, including props, trinkets and capes, falls back
                        // to the left hand.
                        boneTransform = animController.AnimPlayer.GetBoneTransform(slot == EquipmentSlot.PrimaryWeapon ? HumanBodyBones.RightHand : HumanBodyBones.LeftHand);
                        if (boneTransform != null)
                        {
                            attachLocation = boneTransform;
                        }
                        else
                        {
                            // Bone not found; drop this item as a child of its equipped owner for now.
                            renderParent.parent = m_parentItem.EquippedOwner.transform;
                            renderParent.localPosition = Vector3.zero;
                            renderParent.localRotation = Quaternion.identity;
                            renderParent.localScale = Vector3.one;
                            // Returning here skips pivot setup, the layer copy and the rendering
                            // toggle, so the object keeps whatever active state it had.
                            return false;
                        }
                    }
                }
            }

            if (boneName != null)
            {
                // Place up front just in case.
                Transform attachParent = FindChildByName(transform, attachNodeName);
                // The fallback node is tried only when one was set. A null attachNodeName never
                // matches a transform name, so props and capes get no pivot.
                if (attachParent == null && !string.IsNullOrEmpty(fallbackAttachNodeName))
                {
                    attachParent = FindChildByName(transform, fallbackAttachNodeName);
                }

                if (attachParent)
                {
                    // The pivot node is made a direct child of the item root and zeroed, so once
                    // the root is placed on the bone the pivot coincides with it.
                    attachParent.parent = transform;
                    for (int i = 0; i < renderParent.childCount; i++)
                    {
                        Transform tChild = transform.GetChild(i);
                        if (tChild != attachParent)
                        {
                            tChild.parent = attachParent;
                            i--;
                        }
                    }
                    attachParent.localPosition = Vector3.zero;
                    attachParent.localRotation = Quaternion.identity;
                }
                // shouldRender is false only for a trinket-slot item whose grimoire display is
                // turned off.
                if (shouldRender)
                {
                    SetRenderingEnabled(true);
                }
                else
                {
                    SetRenderingEnabled(false);
                }
            }
            else
            {
                SetRenderingEnabled(false);
            }

            // Only this object's own layer is copied from the character; children keep their
            // layers.
            gameObject.layer = character.layer;

            // Take ownership of "renderParent" and move it under the attach location.
            renderParent.parent = attachLocation;
            // Resetting the local transform puts the item origin, and so its pivot node, exactly
            // on the attach location with that bone's rotation and scale.
            renderParent.localPosition = Vector3.zero;
            renderParent.localRotation = Quaternion.identity;
            renderParent.localScale = Vector3.one;

            AlphaControl alpha = character.GetComponent<AlphaControl>();
            if (alpha)
            {
                // The character's AlphaControl is refreshed after the item has been moved under
                // it.
                alpha.Refresh();
            }
            return true;
        }

        /// <summary>
        /// Recurisvely finds a child by name.
        /// </summary>
        private Transform FindChildByName(Transform current, string name)
        {
            // The search is depth-first and checks the starting transform itself before its
            // children, in child order; the first match wins and null means no match.
            if (current.name == name)
            {
                return current;
            }
            for (int i = 0; i < current.childCount; ++i)
            {
                Transform result = FindChildByName(current.GetChild(i), name);
                if (result != null)
                {
                    return result;
                }
            }

            return null;
        }

        public void SetRenderingEnabled(bool enable)
        {
            // The whole GameObject and all its children are toggled, not only the renderers;
            // RenderingEnabled mirrors the last value passed.
            gameObject.SetActive(enable);
            RenderingEnabled = enable;
            if (enable)
            {
                AnimationController animController = m_parentItem.EquippedOwner.GetComponent<AnimationController>();
                if (animController && animController.Avatar != null && m_weaponAnimator != null)
                {
                    // On enabling, the owner avatar's animator parameters are copied onto the
                    // item's animator, so it starts from the owner's current parameter values.
                    animController.AnimPlayer.CopyAnimatorParameters(animController.Avatar, m_weaponAnimator);
                }
            }
        }
    }

}
