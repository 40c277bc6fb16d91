/*
 * Chooses which encounter object under a root container is used for a given world-map encounter.
 * An object whose OverrideEncounter matches the encounter data is preferred; otherwise a
 * default-flagged object is used. Only the chosen object is activated, and every other
 * RandomEncounter under the container is deactivated.
 */
using Onyx;
using UnityEngine;
using UnityEngine.Serialization;


namespace Game
{
    // put these on any GameObjects that you want to be available as random encounter objects
	// you have to give each of these components a corresponding Overworld encounter data to match
    public class RandomEncounter : OnyxBehavior
    {
		[Tooltip( "This random encounter will only be valid for this encounter data")]
		public GameData.WorldMapEncounterGameDataReference OverrideEncounter;
		
		[Tooltip( "If true, this encounter will load if no other encounters match the override encounter")]
		public bool IsDefaultEncounter = false;
		
		
		public static RandomEncounter FindRandomEncounter(GameData.WorldMapEncounterGameData encounterData, GameObject gameObject)
		{
			RandomEncounter foundEncounter = null;
			RandomEncounter defaultEncounter = null;

			// right now, we can only have random encounters at root components that aren't persistent in the Overworld
			RootObjectContainer container = RootObjectContainer.GetParentRootObjectContainer( gameObject );
			// Without a root container nothing is searched or toggled, so the result is null and
			// the warning below fires.
			if (container)
			{
				// Inactive objects are included, so encounters deactivated by an earlier search
				// can still be chosen.
				RandomEncounter[] children = container.GetComponentsInChildren<RandomEncounter>(true);

				for (int j = 0; j < children.Length; j++)
				{
					RandomEncounter child = children[j];
					// Default-flagged objects are never matched against the data. If several
					// exist, the last one before a match is kept.
					if (child.IsDefaultEncounter)
					{
						defaultEncounter = child;
					}
					else if (child.OverrideEncounter.Data == encounterData)
					{
						foundEncounter = child;
						// The first match wins; any later matches, and defaults after it, are
						// ignored.
						break;
					}
				}

				if( foundEncounter == null )
				{
					foundEncounter = defaultEncounter;
				}

				// deactivate and turn off any enemy spawns except the one we're using
				DeactivateOtherEncounters(children, foundEncounter);
			}

			if (foundEncounter == null)
			{
				UIDebug.LogOnScreenWarning("Unable to find default encounter object", UIDebug.Department.Design, 10f);
			}

			return foundEncounter;
		}

		// deactivates any non-active encounters
		public static void DeactivateOtherEncounters(RandomEncounter[] encounterList, RandomEncounter activeEncounter)
		{
			// all these non-choices will get disabled
			for (int i = 0; i < encounterList.Length; i++)
			{
				RandomEncounter encounter = encounterList[i];

				if (encounter == activeEncounter)
				{
					encounter.gameObject.SetActive(true);
				}
				else
				{
					encounter.gameObject.SetActive(false);
				}
			}
		}
    }
}
