/*
 * Holds at most one pet in a single-slot inventory that this page creates on its own object.
 * Placing a pet there fills the name and effects labels. The sacrifice button moves the pet into
 * the sacrificer's inventory, playing a sound, a pooled visual effect and the chomp tweens.
 * Enabling or disabling the page returns any held pet to the player's stash. Set must supply a
 * PetSacrificer before Sacrifice or CancelSacrifice do anything. Refresh blanks the labels and
 * disables the button whenever the slot is empty.
 */
using Onyx;
using TMPro;
using UnityEngine;
using Game.GameData;

namespace Game.UI
{
    public class UIStorePetSacrificePage : OnyxBehavior
    {
        /// <summary>
        /// Pet that would be sacrificed
        /// </summary>
        [Tooltip("Pet that would be sacrificed")]
        public UIInventoryItemGrid SacrificePet;
        public UIMultiSpriteImageButton SacrificeButton;

        public TextMeshPro EffectsLabel;
        public TextMeshPro NameLabel;
        /// <summary>
        /// The root to spawn the vfx
        /// </summary>
        [Tooltip("The root to spawn the vfx")]
        public GameObject VfxRoot;
        /// <summary>
        /// Visual effect that is played when the pet is sacrificed
        /// </summary>
        [Tooltip("Visual effect that is played when artifact is sacrificed")]
        public GameObject SacrificeVfxPrefab;

        [SerializeField]
        private TweenPosition[] m_chompTweens;

        private GameObjectPool sacrificeVfxPool;

        /// <summary>
        /// Created once by Init with room for one item; the grid displays this inventory, so a pet
        /// dropped on the grid ends up here.
        /// </summary>
        private BaseInventory toSacItems = null;
        /// <summary>
        /// MelderInventory's inventory
        /// </summary>
        private BaseInventory melderInventory = null;

        /// <summary>
        /// Holds the PetSacrificer passed to Set; while it is null, Sacrifice and CancelSacrifice
        /// return at once.
        /// </summary>
        private PetSacrificer melder;

        protected override void OnyxAwake()
        {
            // Init must run before LoadInventory, otherwise the grid would be given a null
            // inventory.
            Init();
            SacrificePet.LoadInventory(toSacItems);
            SacrificeButton.onClick += OnSacrificeButton;
            SacrificePet.Inventory.OnAdded.Subscribe(OnSacrifice);
            SacrificePet.Inventory.OnChanged.Subscribe(Refresh);
            sacrificeVfxPool = new GameObjectPool();
            // The pool is initialized with a count of 3 under VfxRoot; each sacrifice takes one
            // object and OnVfxComplete gives it back.
            sacrificeVfxPool.Initialize(3, VfxRoot.transform, SacrificeVfxPrefab);

            foreach (UITweener t in m_chompTweens)
            {
                // Resets the chomp tweens to their start so that the first sacrifice plays them
                // from the beginning.
                t.ResetTo(0.0f);
            }
            base.OnyxAwake();
        }

        protected override void OnyxDestroy()
        {
            base.OnyxDestroy();
            SacrificeButton.onClick -= OnSacrificeButton;
            SacrificePet.Inventory.OnAdded.Unsubscribe(OnSacrifice);
            SacrificePet.Inventory.OnChanged.Unsubscribe(Refresh);
        }

        private void OnSacrifice(BaseInventory arg1, Item item)
        {
            // Only additions fill the labels; when the slot empties, Refresh blanks them through
            // the OnChanged subscription.
            NameLabel.text = item.GetName();
            Equippable equippable = item as Equippable;
            string effectsText = string.Empty;
            if (equippable != null)
            {
                effectsText = equippable.GetItemModEffects("\n");
            }
            EffectsLabel.text = effectsText + "\n" + item.ItemData.GetFlavorTextObfuscated();
        }

        private void Refresh(BaseInventory obj)
        {
            Refresh();
        }

        private void OnSacrificeButton(GameObject go)
        {
            Sacrifice();
            // Refreshing after the transfer disables the button and clears the labels once the
            // slot is empty.
            Refresh();
        }

        private void Refresh()
        {
            if (toSacItems.IsEmpty())
            {
                // Show nothing if there's nothing
                EffectsLabel.text = string.Empty;
                NameLabel.text = string.Empty;
            }

            SacrificeButton.SetEnabled(!toSacItems.IsEmpty());
        }

        private void Init()
        {
            // Initialized
            if (toSacItems != null)
            {
                return;
            }

            // Setup the effect inventory
            toSacItems = ResourceManager.AddComponent<BaseInventory>(gameObject);
            toSacItems.SetMaxItems(1);
        }

        protected override void OnyxEnable()
        {
            base.OnyxEnable();
            Refresh();
            // Returns any pet left in the slot to the player, so it is not stranded when the page
            // opens again.
            CancelSacrifice();
        }

        protected override void OnyxDisable()
        {
            base.OnyxDisable();
            // Leaving the page hands the held pet back to the player's stash instead of keeping it
            // in the hidden slot.
            CancelSacrifice();
        }

        /// <summary>
        /// If an item is in the sacrifice inventory, that item will be
        /// moved to the pet sacrificer's inventory.
        /// </summary>
        public void Sacrifice()
        {
            if (!melder)
            {
                return;
            }

            if (UIAudioManager.Instance != null)
            {
                UIAudioManager.Instance.Play(UIAudioEventType.SacrificePet);
            }

            ReusableVFXHandler vfx = ComponentUtils.GetComponent<ReusableVFXHandler>(sacrificeVfxPool.AllocateObject() as GameObject);
            if (vfx != null)
            {
                // Resets position and scale because a pooled object may still carry the transform
                // from an earlier use.
                vfx.transform.localPosition = Vector3.zero;
                vfx.transform.localScale = Vector3.one;
                // OnVfxComplete removes this handler before freeing the object, so reused objects
                // do not pile up subscriptions.
                vfx.OnComplete += OnVfxComplete;
            }

            foreach (UITweener t in m_chompTweens)
            {
                // Each sacrifice restarts the tweens from zero, even if an earlier chomp is still
                // playing.
                t.ResetTo(0.0f);
                t.Play(true);
            }

            // Move each item. There should only be one at maximum.
            for (int i = toSacItems.ItemList.Count - 1; i >= 0; --i)
            {
                // Walks the list backwards so that removing an item does not shift the items not
                // yet visited.
                Item item = toSacItems.ItemList[i];
                // When AddItem returns leftovers, the item stays in the slot, an error is logged
                // and the leftovers are destroyed.
                Item leftOvers = melderInventory.AddItem(item);
                if (leftOvers == null)
                {
                    toSacItems.RemoveItem(item);
                }
                else
                {
                    Debug.LogError("Store failed to transfer some items.");
                    leftOvers.Destroy();
                    leftOvers = null;
                }
            }
        }

        private void OnVfxComplete(GameObject vfx)
        {
            ReusableVFXHandler reusableVfxHandler = vfx.GetComponent<ReusableVFXHandler>();
            if(reusableVfxHandler)
            {
                reusableVfxHandler.OnComplete -= OnVfxComplete;
            }
            // Frees whichever object finished, even if it has no handler component.
            sacrificeVfxPool.Free(vfx);
        }


        /// <summary>
        /// If an item is in the sacrifice inventory, that item will
        /// be returned to the player's inventory.
        /// </summary>
        public void CancelSacrifice()
        {
            if (!melder)
            {
                return;
            }

            // Put back each item.
            for (int i = toSacItems.ItemList.Count - 1; i >= 0; --i)
            {
                // Each item is removed from the slot first and then added to the stash; any
                // leftovers are logged and destroyed, so they are lost.
                Item item = toSacItems.RemoveItem(toSacItems.ItemList[i]);
                Item leftOvers = GameState.PlayerCharacter.Inventory.StashInventory.AddItem(item);
                if (leftOvers != null)
                {
                    Debug.LogError("Failed to Put item " + item.ItemData.DebugName + " back into player inventory. The item was lost!");
                    leftOvers.Destroy();
                    leftOvers = null;
                }
            }
        }

        /// <summary>
        /// Sets the instance of PetSacrificer for this interface.
        /// </summary>
        public void Set(PetSacrificer vendor)
        {
            melder = vendor;

            // Sacrifice moves pets into this inventory, which is read from the vendor's own
            // GameObject.
            melderInventory = vendor.GetComponent<BaseInventory>();
        }
    }
}
