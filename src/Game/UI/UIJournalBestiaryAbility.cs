/*
 * Holds the parts of one row in the bestiary abilities list: the data it shows, its label, its
 * icon sprite and an optional collider. The list populator fills these fields; on Awake the row
 * only turns off its collider.
 */
using Onyx;
using UnityEngine;
using Game.GameData;
using TMPro;

namespace Game.UI
{
	/// <summary>
    /// A clone. Is a member of a <c>UIJournalBestiaryAbilities</c> and corresponds with a certain ability/immunity etc.
    /// </summary>
    public class UIJournalBestiaryAbility : OnyxBehavior
    {
        /// <summary>
        /// The ability data associated with this element
        /// </summary>
        public GenericAbilityGameData AbilityData {get; set;}
        /// <summary>
        /// The phrase data associated with this element
        /// </summary>
        public PhraseGameData PhraseData {get; set;}
        /// <summary>
        /// A 2D Text Label. This is used to show the name of what's being displayed ('Bonus', 'AOE', etc)
        /// </summary>
        public TextMeshPro Label;
        /// <summary>
        /// A sprite that represents an icon
        /// </summary>
        public UISprite Sprite;
        /// <summary>
        /// A Collider. This is used exclusively to disable it on Awake.
        /// </summary>
        public BoxCollider Collider;

        /// <summary>
        /// The collider is turned off on Awake when one is assigned; a null collider is skipped.
        /// </summary>
        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            if(Collider != null)
                Collider.enabled = false;
        }
    }
}
