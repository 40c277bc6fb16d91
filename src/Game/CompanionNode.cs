/*
 * Spawns an inactive, available companion at this node's position and keeps it there until it
 * joins the party, dies or the node is destroyed. Placement runs on level load and whenever a
 * member leaves the active party. It picks the companion whose special guid matches the node's
 * Companion reference or, on adventurer nodes, the first player-made companion not yet claimed. A
 * static guid list shared by all nodes stops one player-made companion from being spawned at two
 * nodes. OnDestroy undoes the subscriptions made in Start and destroys any companion still
 * standing here.
 */
namespace Game
{
    using System;
    using System.Collections.Generic;
    using GameData;
    using Onyx;
    using UnityEngine;

    [ClassTooltip("Spawn point for an inactive companion to stand at.")]
	public class CompanionNode : MonoBehaviour
	{
        [HideInInspector]
        public GameObject CompanionObj;

		[Tooltip("Use this node for a companion made from the adventuring hall.")]
		public bool UseForAdventurer = false;

		[Tooltip("The companion to spawn here.")]
		public CompanionGameDataReference Companion = new CompanionGameDataReference();

		/// <summary>
		/// Shared by every node. Guids are added when an adventurer is placed and removed only in
		/// RemoveCompanion.
		/// </summary>
		static List<Guid> s_spawnedAdventurers = new List<Guid>();

		/// <summary>
		/// Unity Start callback.
		/// </summary>
		private void Start()
		{
			GameState.OnLevelLoaded += OnLevelLoaded;
			PartyManager.OnActivePartyMembersChanged.Subscribe(OnActivePartyMembersChanged);
		}

		/// <summary>
		/// Unity OnDestroy callback.
		/// </summary>
		private void OnDestroy()
		{
			GameState.OnLevelLoaded -= OnLevelLoaded;
			PartyManager.OnActivePartyMembersChanged.Unsubscribe(OnActivePartyMembersChanged);
			RemoveCompanion();
		}

        /// <summary>
        /// Event to indicate when the level has been loaded.
        /// </summary>
        /// <param name="sceneName">The name of the loaded level</param>
        private void OnLevelLoaded(string sceneName)
        {
            PlaceCompanion();
        }

		/// <summary>
		/// Event called when a party member is added to or removed from the active party.
		/// </summary>
		private void OnActivePartyMembersChanged(GameObject partyMember, bool add)
		{
			// When our companion joins the active party, the reference is only dropped, not
			// destroyed, so RemoveCompanion will not delete a party member. Any removal from the
			// party gives this node a chance to spawn someone again, because PlaceCompanion does
			// nothing while a companion is already here.
			if (add && partyMember == CompanionObj)
				CompanionObj = null;
			else if (!add)
				PlaceCompanion();
		}

        /// <summary>
        /// This function places this companion at its location
        /// </summary>
		public void PlaceCompanion()
		{
			if (CompanionObj == null)
			{
				//search each Inactive Available companion
				foreach (var companion in PartyManager.Instance.GetPartyMembersOfStatus(PartyMemberStatus.InactiveAvailable))
				{
					//spawn the special character at their designated spot
					if (CompanionInstanceID.GetSpecialGuid(Companion.Data) == companion.PartyMemberReferenceGuid)
					{
						// Only one companion is placed per node; the loop stops at the first
						// member that passes either test.
						ActivateNode(companion);
						break;
					}

					//if the companion is player made, take the first one that isn't already spawned at another node
					if (companion.IsPlayerMade && UseForAdventurer && !s_spawnedAdventurers.Contains(companion.PartyMemberReferenceGuid))
					{
						//mark out this character as being used
						s_spawnedAdventurers.Add(companion.PartyMemberReferenceGuid);

						ActivateNode(companion);
						break;
					}
				}

			}
		}

        /// <summary>
        /// This function removes the companion if possible
        /// </summary>
		public void RemoveCompanion()
		{
			if (CompanionObj != null)
			{
				// Frees the guid so another adventurer node can claim this companion on a later
				// placement.
				s_spawnedAdventurers.Remove(InstanceID.GetObjectID(CompanionObj));
				ResourceManager.DestroyGameObjectImmediate(CompanionObj);
				CompanionObj = null;
			}
		}

	    /// <summary>
		/// Activates the node with the party member provided.
		/// </summary>
		/// <param name='partyMemberData'>
		/// Party member data.
		/// </param>
		private void ActivateNode(PartyMemberData partyMemberData)
		{
			//create the object
			var obj = PartyManager.Instance.LoadPartyMemberData(partyMemberData.PartyMemberReferenceGuid);
			// A failed load leaves obj null and CompanionObj is then set to null, so the node
			// stays empty.
			if (obj)
			{
			    obj.transform.position = transform.position;
			    obj.transform.rotation = transform.rotation;

			    //set the default ai behavior to use this node as its scripted object
			    AIController ai = obj.GetComponent<AIController>();
			    if (ai)
			    {
			        // Summons are moved to the companion's new spot. The AI is then pointed at
			        // this node's object, and its default behaviour is rebuilt so the new scripted
			        // setting takes effect.
			        ai.TeleportSummonedCreatures(obj.transform.position);
                    ai.ScriptedBehavior = ScriptedBehaviorType.UseScriptedObject;
                    ai.ScriptedUseObject = this.gameObject;
			        ai.ReInitializeDefaultBehavior();
			    }

                //enable npc interaction
                NPCInteraction interaction = obj.GetComponent<NPCInteraction>();
                if (interaction != null)
                {
                    interaction.enabled = true;
                }

                //hook up our death events to this object
                Health health = obj.GetComponent<Health>();
                if (health != null)
                {
                    // On death, HandleOnDeath takes the companion out of the party and empties
                    // this node.
                    health.OnDeath += this.HandleOnDeath;
                }

                //make sure the persistence is turned off just in case
                Persistence persist = obj.GetComponent<Persistence>();
                if (persist != null)
                {
                    persist.enabled = false;
                    ResourceManager.DestroyComponent(persist);
                    persist = null;
                }
	        }
            CompanionObj = obj;
		}

		private void HandleOnDeath(GameObject self, CombatEventArgs args)
		{
			if (self != CompanionObj)
				return;
			PartyManager.Instance.RemoveFromParty(CompanionObj);
			CompanionObj = null;
		}
	}
}
