using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Game;
using Game.GameData;
using Onyx;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
	// The damage rules: the status effects that each side of a hit holds act as CharacterStats.CalculateDamageTaken reckons it.
	[Collection("Engine")]
	public class DamageRulesTests
	{
		private static readonly Guid ShieldID = new Guid("7e570002-0000-4000-8000-000000000001");
		private static readonly Guid BloodlustID = new Guid("7e570002-0000-4000-8000-000000000002");
		private static readonly Guid FervorID = new Guid("7e570002-0000-4000-8000-000000000003");
		private static readonly Guid MarkID = new Guid("7e570002-0000-4000-8000-000000000004");
		private static readonly Guid MarkedAndWardedID = new Guid("7e570002-0000-4000-8000-000000000005");
		private static readonly Guid MarkedKeywordID = new Guid("7e570002-0000-4000-8000-000000000006");
		private static readonly Guid WardedKeywordID = new Guid("7e570002-0000-4000-8000-000000000007");

		// The test's own effects, as a bundle would give them (the table of types is data/'s): a damage shield of 10, an
		// effect that gives its holder a child effect for the damage it deals, and that child; two keywords, an effect that marks its
		// holder with the first, and an effect whose target filter needs both.
		private static void LoadData()
		{
			if (ResourceManager.GetGameDataObject(BloodlustID) != null) return;
			string effect = "{{\"$type\":\"Game.GameData.StatusEffectGameData, Assembly-CSharp\",\"DebugName\":\"{0}\",\"ID\":\"{1}\",\"Components\":[{{\"$type\":\"Game.GameData.StatusEffectComponent, Assembly-CSharp\","
				+ "\"StatusEffectType\":\"{2}\",\"BaseValue\":{3},\"DurationType\":\"Infinite\",\"DamageTypeValue\":\"All\",\"StatusEffectsValueIDs\":[{4}],\"KeywordsIDs\":[{5}],"
				+ "\"DynamicValue\":{{}},\"TriggerAdjustment\":{{}},\"PowerLevelScaling\":{{}},\"AttackFilter\":{{\"ChanceToApply\":1,\"DefendedBy\":\"None\"}},\"AttackTargetFilter\":{{{6}}},\"VisualEffects\":[]}}]}}";
			string keyword = "{{\"$type\":\"Game.GameData.KeywordGameData, Assembly-CSharp\",\"DebugName\":\"{0}\",\"ID\":\"{1}\",\"Components\":[{{\"$type\":\"Game.GameData.KeywordComponent, Assembly-CSharp\"}}]}}";
			string json = "{\"GameDataObjects\":["
				+ string.Format(effect, "TestShield", ShieldID, "DamageShield", 10, "", "", "") + ","
				+ string.Format(effect, "TestFervor", FervorID, "MaxHealth", 0, "", "", "") + ","
				+ string.Format(effect, "TestBloodlust", BloodlustID, "ApplyStatusEffectToSelfByDamageDealt", 1, "\"" + FervorID + "\"", "", "") + ","
				+ string.Format(keyword, "TestMarked", MarkedKeywordID) + "," + string.Format(keyword, "TestWarded", WardedKeywordID) + ","
				+ string.Format(effect, "TestMark", MarkID, "MaxHealth", 0, "", "\"" + MarkedKeywordID + "\"", "") + ","
				+ string.Format(effect, "TestOnMarkedAndWarded", MarkedAndWardedID, "MaxHealth", 0, "", "",
					"\"KeywordsIDs\":[\"" + MarkedKeywordID + "\",\"" + WardedKeywordID + "\"],\"KeywordLogic\":\"And\"") + "]}";
			string path = Path.Combine(Path.GetTempPath(), "t-damage-" + Guid.NewGuid() + ".gamedatabundle");
			File.WriteAllText(path, json);
			try
			{
				ResourceManager.GetGameDataObject(Guid.Empty);
				GameDataManager manager = (GameDataManager)typeof(ResourceManager).GetField("s_gameDataManager", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
				manager.OverrideGameDataObjects(GameDataBundle.LoadJson(path).DataObjects);
			}
			finally
			{
				File.Delete(path);
			}
		}

		private static DamageInfo Hit(CharacterStats attacker, CharacterStats target)
		{
			return new DamageInfo(target.gameObject, 6f, null) { Attacker = attacker.gameObject, DamageType = DamageType.Raw, AttackIsHostile = true };
		}

		[Fact]
		public void AShieldWearsDownOverTwoHitsAndTheAttackersDealtDamageEffectLandsOnTheAttacker()
		{
			LoadData();
			TestEnvironment.Managers();
			CharacterStats attacker = TestEnvironment.Character("player").GetComponent<CharacterStats>();
			CharacterStats target = TestEnvironment.Character("creature_hostile").GetComponent<CharacterStats>();
			try
			{
				PlayerLoop.RunFrame(0.1f);
				attacker.StatusEffectManager.AddNewEffect(ResourceManager.GetGameDataObject<StatusEffectGameData>(BloodlustID));
				target.StatusEffectManager.AddNewEffect(ResourceManager.GetGameDataObject<StatusEffectGameData>(ShieldID));

				// The first hit of 6 is absorbed whole by the shield of 10; the second takes its last 4 and 2 get through.
				Assert.Equal(0f, target.CalculateDamageTaken(Hit(attacker, target)));
				Assert.DoesNotContain(attacker.StatusEffectManager.StatusEffects, e => e.GameData.ID == FervorID);
				Assert.Equal(2f, target.CalculateDamageTaken(Hit(attacker, target)));
				Assert.Empty(target.StatusEffectManager.StatusEffects);
				// The attacker's effect gave its holder the child effect for the damage it dealt.
				Assert.Contains(attacker.StatusEffectManager.StatusEffects, e => e.GameData.ID == FervorID);
			}
			finally
			{
				Object.DestroyImmediate(attacker.gameObject);
				Object.DestroyImmediate(target.gameObject);
			}
		}

		// A target filter that needs all its keywords refuses a target that holds only the first of them.
		[Fact]
		public void ATargetFilterThatNeedsAllItsKeywordsRefusesATargetWithOnlyTheFirst()
		{
			LoadData();
			TestEnvironment.Managers();
			CharacterStats target = TestEnvironment.Character("creature_hostile").GetComponent<CharacterStats>();
			try
			{
				PlayerLoop.RunFrame(0.1f);
				target.StatusEffectManager.AddNewEffect(ResourceManager.GetGameDataObject<StatusEffectGameData>(MarkID));
				Assert.True(target.StatusEffectManager.HasStatusEffectWithKeyword(ResourceManager.GetGameDataObject<KeywordGameData>(MarkedKeywordID)));
				Assert.False(StatusEffectUtility.DoesStatusEffectTargetFilterMatch(ResourceManager.GetGameDataObject<StatusEffectGameData>(MarkedAndWardedID), null, target.gameObject));
			}
			finally
			{
				Object.DestroyImmediate(target.gameObject);
			}
		}
	}
}
