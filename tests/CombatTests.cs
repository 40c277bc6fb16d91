using System;
using System.IO;
using System.Text.RegularExpressions;
using Game;
using Game.GameData;
using Onyx;
using Xunit;

namespace Tests
{
	// The fight: two hostiles beside the party start combat by themselves (the second one hears the first's fight), both sides
	// roll their attacks, the party's deal damage (the creatures' may all miss before they fall), the creatures die one after the
	// other, neither attacks once dead, and combat ends; then the party walks where it is sent. The companion's auto-attack is
	// turned on too, so that two fight two. "Pause false" lifts the auto-pauses of the enemy spotted and of combat's start.
	public class CombatTests
	{
		[Fact]
		public void TwoHostilesBesideThePartyAreFoughtUntilBothDieAndCombatEnds()
		{
			string root = TestEnvironment.NewRoot();
			try
			{
				string output = TestEnvironment.RunStart(root, null, "IRoll20s", "Exec level", "FindObject companion", "SetAutoAttackState {companion} AutoAttack",
					"SpawnPrefabAtPoint creature_hostile 2 0 2", "SpawnPrefabAtPoint creature_hostile -2 0 2", "FindObject creature", "wait:creature_hostile(Clone)",
					"sleep:2", "Pause false", "sleep:2", "Pause false", "sleep:2", "Pause false", "wait:attacks", "Eval IsInCombat",
					"wait:has been killed by", "wait:has been killed by", "sleep:20", "Eval IsInCombat", "FindObject creature", "Eval \"IsDead {creature_hostile}\"",
					"PartyPathToPoint 4 0 3", "sleep:4", "GetTransform player(Clone)");
				string log = Regex.Replace(output, "<[^>]*>", "");
				Assert.Matches(@"Wild Boar attacks (Watcher|Sample Companion): (Miss|Graze|Hit|Crit)", log);
				Assert.Matches(@"(Watcher|Sample Companion) attacks Wild Boar: (Graze|Hit|Crit) for [1-9]\d* damage\.", log);
				Assert.Contains("IsInCombat = True", log);
				Assert.Matches(@"Wild Boar has been killed by (Watcher|Sample Companion)\.[\s\S]*Wild Boar has been killed by (Watcher|Sample Companion)\.[\s\S]*IsInCombat = False(?![\s\S]*Wild Boar attacks)[\s\S]*IsDead \S+ = True", log);
				// The party moves in its formation, the player beside the point it was sent to.
				Match at = Regex.Match(log, @"World Position: (\S+), \S+, (\S+)\s[\s\S]*\z");
				Assert.True(System.Math.Abs(float.Parse(at.Groups[1].Value.TrimEnd(',')) - 4f) < 2f && System.Math.Abs(float.Parse(at.Groups[2].Value) - 3f) < 2f, log);
				Assert.DoesNotContain("Exception", log);
			}
			finally
			{
				TestEnvironment.Delete(root);
			}
		}
	}

	// What a kill hands on, with the HUD and in-game managers that the start builds: the damage shows as popcorn text over the
	// victim, and the death reaches the combat event manager, whose events the camera follows.
	[Collection("Engine")]
	public class CombatNoticeTests
	{
		[Fact]
		public void AKillShowsItsDamageOverTheVictimAndReachesTheCombatEventManager()
		{
			TestEnvironment.Managers();
			UnityEngine.GameObject creature = TestEnvironment.Character("creature_hostile");
			var events = new System.Collections.Generic.List<string>();
			System.Action<ScriptEvent.ScriptEvents, UnityEngine.GameObject> heard = (e, source) => events.Add(e + " " + (source == creature));
			CombatEventManager.Instance.OnCombatEvent.Subscribe(heard);
			try
			{
				UnityEngine.PlayerLoop.RunFrame(0.1f);
				// What the Damage command calls: the number shown is the health lost.
				Health health = creature.GetComponent<Health>();
				string lost = UnityEngine.Mathf.RoundToInt(health.CurrentHealth).ToString();
				health.AddHealth(-10000f, null);
				UnityEngine.PlayerLoop.RunFrame(0.1f);
				Assert.Contains("OnHostileDeath True", events);
				Assert.Contains(UnityEngine.Object.FindObjectsOfType<Game.UI.UIPopcornText>(), t => t.Target == creature && t.Label.text == lost);
			}
			finally
			{
				CombatEventManager.Instance.OnCombatEvent.Unsubscribe(heard);
				UnityEngine.Object.DestroyImmediate(creature);
			}
		}
	}

	// The rules the fight rests on, through the game's own data and state machine.
	[Collection("Engine")]
	public class CombatRulesTests
	{
		// An attack's damage range is read from its data (the unarmed attack's 4 to 6).
		[Fact]
		public void AnAttacksDamageRangeIsReadFromItsData()
		{
			var unarmed = ResourceManager.GetGameDataObject(new Guid("2a4c6e80-1b3d-4f50-9a11-000000001011")) as AttackBaseGameData;
			Assert.NotNull(unarmed);
			Assert.Equal(4f, unarmed.DamageData.Minimum);
			Assert.Equal(6f, unarmed.DamageData.Maximum);
		}

		// A creature killed while its swing is under way: its death ends the swing, whose hit then never comes.
		[Fact]
		public void ACreatureKilledDuringItsSwingNeverReachesItsHit()
		{
			TestEnvironment.Managers();
			UnityEngine.GameObject creature = TestEnvironment.Character("creature_hostile");
			int hits = 0;
			try
			{
				UnityEngine.PlayerLoop.RunFrame(0.1f);
				AnimationController animation = creature.GetComponent<AnimationController>();
				animation.OnEventHit += go => hits++;
				// The swing as the attack state starts it, then the killing blow.
				animation.PlayAnimation(AnimationType.Attack, 0, 1f, false);
				creature.GetComponent<Health>().AddHealth(-10000f, null);
				Assert.Equal(AnimationType.None, animation.CurrentAnimationType);
				UnityEngine.PlayerLoop.RunFrame(animation.ActionDuration);
				Assert.Equal(0, hits);
			}
			finally
			{
				UnityEngine.Object.DestroyImmediate(creature);
			}
		}

		// A dead creature perceives no one, not even a party member standing on its very spot: it stays dead and enters no combat;
		// and a member knocked out on that spot gets up once combat is over (with the pause lifted, as "Pause false" does).
		[Fact]
		public void ADeadCreatureNeitherPerceivesNorHoldsDownAPartyMemberOnItsOwnSpot()
		{
			TestEnvironment.Managers();
			UnityEngine.GameObject game = new UnityEngine.GameObject("t-dead game"), creature = TestEnvironment.Character("creature_hostile"), hero = TestEnvironment.Character("player");
			game.AddComponent<GameState>();
			bool paused = TimeController.Instance.IsPlayerPaused;
			Health heroHealth = hero.GetComponent<Health>();
			System.Action<int> onTheSpot = frames =>
			{
				for (int i = 0; i < frames; i++)
				{
					hero.transform.position = creature.transform.position;
					UnityEngine.PlayerLoop.RunFrame(0.1f);
				}
			};
			try
			{
				PartyManager.Instance.AddToParty(hero, PartyMemberType.Primary, PartyMemberStatus.Active, PartyManager.AddToPartyFlags.None);
				UnityEngine.PlayerLoop.RunFrame(0.1f);
				TimeController.Instance.IsSafePaused = false;
				creature.GetComponent<Health>().AddHealth(-10000f, null);
				onTheSpot(30);
				Assert.Equal(AIBehaviorType.Dead, creature.GetComponent<AIController>().GetCurrentBehaviorType());
				heroHealth.AddHealth(-10000f, creature);
				Assert.True(heroHealth.IsUnconscious);
				onTheSpot(60);
				Assert.False(heroHealth.IsUnconscious);
			}
			finally
			{
				TimeController.Instance.IsSafePaused = paused;
				PartyManager.Instance.RemoveFromParty(hero);
				UnityEngine.Object.DestroyImmediate(hero);
				UnityEngine.Object.DestroyImmediate(creature);
				UnityEngine.Object.Destroy(game);
				UnityEngine.PlayerLoop.RunFrame(0.1f);
			}
		}

		// A behaviour chart as a bundle gives it: {0} its ID, {1} its type, {2} its nodes.
		private const string Chart = "{{\"$type\":\"Game.GameData.AIBehaviorData, Assembly-CSharp\",\"ID\":\"{0}\",\"Filename\":\"t\",\"Component\":{{\"$type\":\"Game.GameData.AIBehaviorDataComponent, Assembly-CSharp\","
			+ "\"DebugName\":\"T\",\"BehaviorType\":\"{1}\",\"Priority\":\"Combat\",\"InCombatBehavior\":\"NotInCombat\",\"AIParamsType\":\"None\"}},\"Nodes\":[{2}]}}";

		// Loads the charts from a bundle file, as the game loads its own, into the AI manager that the start makes.
		private static void AddCharts(params string[] charts)
		{
			string path = Path.Combine(Path.GetTempPath(), "t-ai-" + Guid.NewGuid() + ".aibehaviorbundle");
			File.WriteAllText(path, "{\"AIBehaviors\":[" + string.Join(",", charts) + "]}");
			try
			{
				TestEnvironment.Managers();
				ResourceManager.AIManager.AddAIBehaviorData(AIBehaviorBundle.LoadJson(path).DataObjects);
			}
			finally
			{
				File.Delete(path);
			}
		}

		// A state entered during a pause gets no paused update before its first update, where it sets itself up (an attack's intro
		// reads its action there).
		[Fact]
		public void AStateEnteredDuringAPauseWaitsForItsFirstUpdate()
		{
			AddCharts(string.Format(Chart, "7e570003-0000-4000-8000-000000000003", "Attack",
				"{\"$type\":\"Game.AIStateData, Assembly-CSharp\",\"NodeID\":0,\"Component\":{\"$type\":\"Game.GameData.AIAttackIntroComponent, Assembly-CSharp\"}}"));
			UnityEngine.GameObject creature = TestEnvironment.Character("creature_hostile");
			try
			{
				UnityEngine.PlayerLoop.RunFrame();
				AIBehaviorStack stack = creature.GetComponent<AIController>().BehaviorStack;
				stack.PushBehavior(ResourceManager.AIManager.AllocateAIBehavior(ResourceManager.AIManager.GetAIBehaviorData(new Guid("7e570003-0000-4000-8000-000000000003"))), true);
				stack.UpdateWhenPaused();
				Assert.IsType<Game.AI.AttackIntroState>(stack.CurrentBehavior.CurrentState);
			}
			finally
			{
				UnityEngine.Object.DestroyImmediate(creature);
			}
		}

		// A behaviour whose state pushed another follows that state's link once the pushed one pops.
		[Fact]
		public void APushStateFollowsItsLinkOnceThePushedBehaviourPops()
		{
			string idle = "{{\"$type\":\"Game.AIStateData, Assembly-CSharp\",\"NodeID\":{0},\"Component\":{{\"$type\":\"Game.GameData.AIIdleComponent, Assembly-CSharp\"}}}}";
			string push = "{\"$type\":\"Game.AIStateData, Assembly-CSharp\",\"NodeID\":0,\"Links\":[{\"$type\":\"OEIFormats.FlowCharts.AI.AIDecisionTreeLink, OEIFormats\",\"FromNodeID\":0,\"ToNodeID\":1}],"
				+ "\"Component\":{\"$type\":\"Game.GameData.AIPushBehaviorComponent, Assembly-CSharp\",\"Behavior\":\"7e570003-0000-4000-8000-000000000002\",\"PassTargetObject\":\"false\","
				+ "\"PassTargetPosition\":\"false\",\"PassCurrentAction\":\"false\",\"ReplaceCurrentBehavior\":\"false\"}}";
			AddCharts(string.Format(Chart, "7e570003-0000-4000-8000-000000000001", "Investigate", push + "," + string.Format(idle, 1)),
				string.Format(Chart, "7e570003-0000-4000-8000-000000000002", "Investigate", string.Format(idle, 0)));
			UnityEngine.GameObject player = TestEnvironment.Character("player");
			try
			{
				UnityEngine.PlayerLoop.RunFrame();
				AIBehaviorStack stack = player.GetComponent<AIController>().BehaviorStack;
				AIBehavior parent = ResourceManager.AIManager.AllocateAIBehavior(ResourceManager.AIManager.GetAIBehaviorData(new Guid("7e570003-0000-4000-8000-000000000001")));
				stack.PushBehavior(parent, true);
				Assert.NotSame(parent, stack.CurrentBehavior);
				stack.PopCurrentBehavior();
				Assert.Same(parent, stack.CurrentBehavior);
				stack.Update();
				Assert.Equal(1, parent.CurrentState.AIStateData.NodeID);
			}
			finally
			{
				UnityEngine.Object.Destroy(player);
			}
		}
	}
}
