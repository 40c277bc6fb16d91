/*
 * Places a ship defender at this object's position after a level load on a random encounter map.
 * It makes the defender a player-team ally whose AI uses this object, and can push it into combat
 * on demand. The level-load subscription is made in InitializeDefaultValues and removed in
 * OnyxDestroy, which also hides the spawned object and clears the defender's spawn flag.
 */
using UnityEngine;
using Game.GameData;
using Onyx;

namespace Game
{	
	public class ShipDefenderSpawner : Onyx.OnyxBehavior
	{
		public ShipType ActiveShipType;
		
		GameObject m_spawnedObject;
		ShipDefender m_defender;
		
		protected override void InitializeDefaultValues()
		{
			base.InitializeDefaultValues();
			
			GameState.OnLevelLoaded += OnLevelLoaded;
		}
		
		protected override void OnyxDestroy()
		{
			if (m_spawnedObject)
			{
				m_spawnedObject.SetActive(false);
			}
			if (m_defender != null)
			{
				m_defender.Reset();
			}
			GameState.OnLevelLoaded -= OnLevelLoaded;
			
			base.OnyxDestroy();
		}
		
		void OnLevelLoaded(string sceneName)
		{
			// When staying on the same island map, OnyxAwake wont be called again,
			// so call it ourself...
			OnyxAwake();
			
			if (GameState.Instance.CurrentMap == null || !GameState.Instance.CurrentMap.IsRandomEncounterMap)
			{
				return;
			}
			
			// ShipType.None lets the spawner work on any ship; otherwise the active ship must have
			// this type.
			if (ActiveShipType != ShipType.None && ActiveShipType != ShipManager.Instance.ActiveShipType.ShipType)
			{
				return;
			}
			
			ShipDefender defender = Onyx.SingletonBehavior<ShipCrewManager>.Instance.GetUnspawnedShipDefemder();
			if (defender != null)
			{
				Spawn(defender);
			}
		}
		
		void Spawn(ShipDefender defender)
		{
			m_defender = defender;
			
			m_spawnedObject = defender.GetGameObject();
			if (m_spawnedObject == null)
			{
				return;
			}
			// The flag is set only once an object is found, so a defender that fails to resolve
			// stays unspawned.
			m_defender.HasSpawned = true;
			
			m_spawnedObject.transform.position = transform.position;
			m_spawnedObject.transform.rotation = transform.rotation;
	
			m_spawnedObject.SetActive(true);
			
			// Setup the AIController with the schedule.
			AIController aiController = m_spawnedObject.GetComponent<AIController>();
			if (aiController)
			{
				// Need to set up AI to defend ourselves.
				aiController.ScriptedBehavior = ScriptedBehaviorType.UseScriptedObject;
				aiController.ScriptedUseObject = gameObject;
				aiController.ReInitializeDefaultBehavior();
				// Class decision trees are assigned only when the reinitialized controller has
				// none.
				if (aiController.DecisionTrees.Count == 0)
				{
					aiController.SetClassDecisionTrees();
				}
			}

			// Set player team.
			Faction faction = m_spawnedObject.GetComponent<Faction>();
			if (faction)
			{
				faction.SetToPlayerTeam();
			}

			// Ensure that they don't gib.
			Health characterHealth = m_spawnedObject.GetComponent<Health>();
			if (characterHealth)
			{
				characterHealth.NeverGib = true;
			}
		}
		
		public void EnterCombat()
		{
			if (m_spawnedObject == null)
			{
				return;
			}
			
			// Fire 'em up!
			AIController aiController = m_spawnedObject.GetComponent<AIController>();
			if (aiController)
			{
				// Targets the nearest enemy within 30 units and pushes a preparing-to-act behavior
				// toward it.
				GameObject target = GameUtilities.NearestEnemy(m_spawnedObject, aiController, 30.0f);
				AIBehavior runStopBehavior = AIBehaviorManager.AllocatePreparingToActBehaviorWithPreferredTarget(target, false);
				aiController.BehaviorStack.PushBehavior(runStopBehavior, true);
			}
		}
	}
}
