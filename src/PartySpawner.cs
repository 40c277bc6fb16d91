/*
 * When a level is opened directly, with no player and no loaded save, this spawns a starting party
 * in three phases that share m_createdPartyMembers. InitializeDefaultValues fills five slots,
 * taking each from an inspector override or else from the party setup data (the static
 * OverridePartySetup if it is not empty, otherwise the serialized reference). It instantiates each
 * slot, gives it the experience for the setup's party level and makes the first created member the
 * PlayerCharacter. Preactivate adds each member to the party, runs its setup, runs the setup's
 * exec scripts and clears the static override. OnyxStart then places each member, snaps it to the
 * navmesh and empties the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.AI;
using Game.GameData;


public class PartySpawner : Onyx.OnyxBehavior
{
    [Tooltip( "Game data object describing how to set up the party when directly loading into this scene.")]
    [SerializeField]
    [HideInInspector]
    [UnityEngine.Serialization.FormerlySerializedAs("PartySetup")]
    private DebugPartySetupGameDataReference m_partySetup = new DebugPartySetupGameDataReference();

    /// <summary>
    /// Read in InitializeDefaultValues and cleared in Preactivate, so a value assigned here affects
    /// only the next party spawn.
    /// </summary>
    public static DebugPartySetupGameData OverridePartySetup = null;

    [Tooltip("Override player character to spawn on direct load. UNSET before committing.")]
    public Game.AIController OverridePlayer = null;
    [Tooltip("Override slot 1 party member to spawn on direct load. UNSET before committing.")]
    public Game.AIController OverrideSlot1 = null;
    [Tooltip("Override slot 2 party member to spawn on direct load. UNSET before committing.")]
    public Game.AIController OverrideSlot2 = null;
    [Tooltip("Override slot 3 party member to spawn on direct load. UNSET before committing.")]
    public Game.AIController OverrideSlot3 = null;
    [Tooltip("Override slot 4 party member to spawn on direct load. UNSET before committing.")]
    public Game.AIController OverrideSlot4 = null;

    /// <summary>
    /// Filled by InitializeDefaultValues, then consumed by Preactivate and OnyxStart. An empty list
    /// makes both of those later phases return at once.
    /// </summary>
    private List<GameObject> m_createdPartyMembers = new List<GameObject>();

    // Returns true if an instance of this party member already exists in the scene
    private bool PartyMemberExistsInScene(Game.CompanionInstanceID[] companionIDs, Game.CompanionInstanceID companionID)
    {
        foreach (Game.CompanionInstanceID companion in companionIDs)
        {
            // The reference check skips the member's own ID when it is in the array, so a member
            // only counts as a duplicate of a different instance with the same companion guid.
            if (companion != companionID && companion.GetCompanionGuid() == companionID.GetCompanionGuid())
                return true;
        }

        return false;
    }

    // Handles duplicate companion characters being present in the scene when a party
    // is directly loaded.  The party's copies are removed.
    private void DebugHandleDuplicateCompanions(Game.CompanionInstanceID[] companionIDs)
    {
        IEnumerable<Game.PartyMember> partyToBeRemoved = Onyx.SingletonBehavior<Game.PartyManager>.Instance.GetActivePartyMembers();

        foreach (var character in partyToBeRemoved)
        {
            if (character == null)
            {
                continue;
            }

            Game.CompanionInstanceID companion = character.GetComponent<Game.CompanionInstanceID>();

            // Members with no CompanionInstanceID, or that were added through script, are always
            // kept.
            if ((companion != null) &&
			    PartyMemberExistsInScene(companionIDs, companion) &&
			    !character.AddedThroughScript)
            {
                //the character already exists in the party
                Game.ResourceManager.DestroyGameObject(character.gameObject);
                Debug.Log("Party member '" + companion.name + "' already found in the scene. Removing member from party.");
            }
        }
    }

    protected override void InitializeDefaultValues()
    {
        base.InitializeDefaultValues();

        DebugPartySetupGameData overrideData = OverridePartySetup;

        // Make sure the in-game prefabs are loaded
        Game.GameUtilities.CreateInGameGlobalPrefabObject();

        Game.GameState.GameOver = false;
        Game.GameState.PartyDead = false;

        // If this was a hard start and there's no defined party, use the debug party.
        DebugPartySetupGameData debugPartyData = GetPartySetup(overrideData);

        // GetPartySetup has already run, but nothing is spawned when a player exists or a save was
        // loaded.
        if (Game.GameState.PlayerCharacter != null || Game.GameState.LoadedGame)
        {
            return;
        }

        // No party characters defined at all - don't spawn any party members then
        if ((OverridePlayer == null) &&
            Onyx.DataObject.IsNullOrEmpty(debugPartyData))
        {
            return;
        }

        // Slot 0 is the player; slots 1 to 4 map to PartyMembers[0] to PartyMembers[3] in the
        // setup data.
        Game.AIController[] partyMembers = new Game.AIController[5];

        for (int i = 0; i < partyMembers.Length; i++)
        {
            // An inspector override takes precedence over the data path for the same slot.
            Game.AIController overrideRef = GetOverrideReferenceByIndex(i);
            string path = GetGameDataPathByIndex(i, overrideData);

            // check the override references if they were specified in the inspector
            if (overrideRef != null)
            {
                partyMembers[i] = overrideRef;
            }
            else
            {
                // An empty path leaves the slot null, and the spawn loop below skips it.
                partyMembers[i] = String.IsNullOrEmpty(path) ? null : GetPartyMemberFromPath(path);
            }
        }

        // Spawn the party members
        Game.AIController newChar = null;
        int createdChars = 0;
        foreach (Game.AIController partyMemberToCreate in partyMembers)
        {
            // The bool cast uses Unity's object test, so destroyed references are skipped as well
            // as nulls.
            if ( (bool)partyMemberToCreate == false )
            {
                continue;
            }

            // Create the party member - the party member will initially start on the LocalScene RootObject container
            newChar = Game.ResourceManager.InstantiateObject<Game.AIController>(partyMemberToCreate, Game.RootObjectContainer.ContainerType.LocalScene);

            // Get the stats component
            Game.CharacterStats stats = newChar.GetComponent<Game.CharacterStats>();

            // Set character starting levels
            stats.Experience = Game.CharacterStatsUtility.ExperienceNeededForLevel(debugPartyData.PartyLevel);
            stats.Level = 0;

            createdChars++;

            m_createdPartyMembers.Add(newChar.gameObject);
            // The party member starts in a flipped state (don't know why) so we're resetting it back now
            newChar.transform.rotation = transform.rotation;
        }
        
		// The first entry is the first non-empty slot. If slot 0 was empty, slot 1's character
		// becomes the player, provided it has a Player component.
		if (m_createdPartyMembers.Count > 0)
		{
			Game.GameState.PlayerCharacter = m_createdPartyMembers[0].GetComponent<Game.Player>();
		}

        if ((Game.GameState.Instance.CurrentMap != null) &&
			(Game.GameState.Instance.CurrentMap.IsRandomEncounterMap) &&
            (Game.GameState.PlayerCharacter != null))
        {
            // On random-encounter maps, the player's start point is switched to the
            // random-encounter location.
            Game.GameState.PlayerCharacter.SetStartPoint( Game.StartPoint.PointLocation.RandomEncounter, null );
		}

        // Releases assets left unreferenced after the prefab loads above.
        Resources.UnloadUnusedAssets();
    }
    
	protected override void Preactivate()
	{
		base.Preactivate();

		DebugPartySetupGameData overrideData = OverridePartySetup;
		// Cleared after being read, so a later scene load falls back to the serialized setup.
		OverridePartySetup = null;

		if( m_createdPartyMembers.Count == 0 )
		{
			return;
		}
		
		// Add the created party members to the party
		foreach (var member in m_createdPartyMembers)
		{
			// Each member joins as a primary, active party member before its initial values are
			// set.
			Onyx.SingletonBehavior<Game.PartyManager>.Instance.AddToParty(member, Game.GameData.PartyMemberType.Primary, Game.GameData.PartyMemberStatus.Active, Game.PartyManager.AddToPartyFlags.None);
			
			// Set all their initial values now.  This handles deactivated party members and ensuring level-in-place
			// components get the chance to reposition them
			IEnumerator setupMember = Game.SceneLoadManager.Instance.SetInitialOnyxBehaviorValuesForGameObjectRoutine(member, null);
			
			// Run it to completion right away since none of the inherited classes will wait for additional frames
			while (setupMember.MoveNext());
			
			// Handles the case where a new party member has joined the player and the progression tier has since advanced.
			Game.CharacterStats characterStats = member.GetComponent<Game.CharacterStats>();
			// Brings the new member up to the current progression tier.
			Game.CharacterProgression.HandleCharacterProgressionPartyMember(characterStats, characterStats.ProgressionTable, false, false);
		}

        // Execute any scripts all set now that the PlayerCharacter has been set
	    DebugPartySetupGameData partySetup = GetPartySetup(overrideData);
        // Re-resolves the same setup that was used for spawning, because the override was saved in
        // overrideData before the static field was cleared.
        if (partySetup.ExecScripts != null)
	    {
	        foreach (ExecScriptReferenceStructure exec in partySetup.ExecScripts)
	        {
	            if (String.IsNullOrEmpty(exec.ExecScriptFile))
	            {
	                continue;
	            }

				// ExecScriptFile is expected to begin with the batch-file folder prefix. Only the
				// remainder is passed, so "resources/batchfiles/x" runs as "x".
				Game.CommandLine.Exec( exec.ExecScriptFile.Substring("resources/batchfiles/".Length) );
	        }
	    }

        if (Game.GameState.PlayerCharacter != null && Game.GameState.Instance != null)
        {
            Game.CharacterStatsMutable stats = Game.GameState.PlayerCharacter.GetComponent<Game.CharacterStatsMutable>();
			
			if( stats != null )
			{
	            // Caches the highest level the player can level up to, read once the spawned party
	            // and scripts are in place.
	            Game.GameState.Instance.CachedPlayerLevel = stats.GetMaxLevelCanLevelUpTo();
			}
        }
	}

    protected override void OnyxStart()
    {
        base.OnyxStart();

        if (m_createdPartyMembers.Count == 0)
        {
            return;
        }

        // Looked up once, using the spawner's position, and shared by every member.
        Game.SceneTransition entrance = Game.StartPoint.FindClosestSceneTransition(transform.position);

        foreach (var member in m_createdPartyMembers)
        {
            Game.PartyMember partyMember = member.GetComponent<Game.PartyMember>();
            
            // Random-encounter and sea maps always use the formation around the spawner's own
            // rotation. Other maps use the nearest scene transition's marker, or an unrotated
            // formation around the spawner if no transition exists.
            if( Game.GameState.Instance != null &&
                Game.GameState.Instance.CurrentMap != null &&
				( Game.GameState.Instance.CurrentMap.IsRandomEncounterMap ||
				  Game.GameState.Instance.CurrentMap.IsSeaMap) )
            {
                partyMember.transform.position = Onyx.SingletonBehavior<Game.PartyManager>.Instance.CalculateFormationPositionFromRotation(partyMember, transform.position, transform.rotation, true);
			}
			else if( entrance != null )
			{
				partyMember.transform.position = entrance.GetMarkerPosition(partyMember, true);
			}
			else
			{
				partyMember.transform.position = Onyx.SingletonBehavior<Game.PartyManager>.Instance.CalculateFormationPosition(partyMember, transform.position, true);
			}
			
            Vector3 position = partyMember.transform.position;

            NavMeshHit navMeshHit;
			// Snaps to the nearest navmesh point within 100 units for this member's mover. If
			// there is no controller or no hit, the position computed above is kept.
			if( (bool)partyMember.AIController &&
                NavMeshUtility.SamplePosition(position, out navMeshHit, 100f, partyMember.AIController.Mover) )
            {
				position = navMeshHit.position;
			}

			partyMember.transform.position = position;
		}
		
		// Cleared so that a later start does not reposition these members again.
		m_createdPartyMembers.Clear();
    }

	/// <summary>
	/// Loads the asset at the path into the local scene container and returns its AIController. If
	/// the load fails or the component is absent, it returns null.
	/// </summary>
	Game.AIController GetPartyMemberFromPath(string path)
	{
        GameObject partyMember = Game.ResourceManager.LoadAsset( path, Game.AssetBundleHint.Characters, false, Game.RootObjectContainer.ContainerType.LocalScene ) as GameObject;
	
		if( partyMember != null )
		{
			return partyMember.GetComponent<Game.AIController>();
		}

		return null;
	}

	/// <summary>
	/// A non-empty override wins; otherwise the serialized reference's data is returned, which may
	/// itself be empty.
	/// </summary>
	DebugPartySetupGameData GetPartySetup( DebugPartySetupGameData overrideData )
	{
		if( !Onyx.DataObject.IsNullOrEmpty( overrideData ) )
		{
			return overrideData;
		}

		return m_partySetup.Data;
	}

	/// <summary>
	/// Index 0 returns the Player path, and index n returns PartyMembers[n - 1]. With two party
	/// members, indices 3 and 4 exceed the length and return an empty string, as does an empty
	/// setup.
	/// </summary>
	string GetGameDataPathByIndex( int index, DebugPartySetupGameData overrideData )
	{
		DebugPartySetupGameData partySetup = GetPartySetup( overrideData );

		if( !Onyx.DataObject.IsNullOrEmpty( partySetup ) )
		{
			if( index == 0 )
			{
				return partySetup.Player;
			}
			else
			if( partySetup.PartyMembers != null && index <= partySetup.PartyMembers.Length )
			{
				return partySetup.PartyMembers[ index - 1 ].FilenameReference;
			}
		}

		return string.Empty;
	}


    /// <summary>
    /// Maps the five slot indices to the inspector override fields. Any other index throws.
    /// </summary>
    Game.AIController GetOverrideReferenceByIndex( int index )
	{
        switch (index)
        {
            case 0: return OverridePlayer;
            case 1: return OverrideSlot1;
            case 2: return OverrideSlot2;
            case 3: return OverrideSlot3;
            case 4: return OverrideSlot4;

            default: throw new IndexOutOfRangeException();
        }
    }
}    
