using Game;
using Game.GameData;
using Game.UI;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
	// A usable clicked (Usable.TriggerUse, what the mouse's click calls) is used by a party member that the
	// UseObject behaviour walks there.
	[Collection("Engine")]
	public class UseObjectTests
	{
		// With the game's state, a locked chest clicked off beside the selected member: the member walks within the chest's reach and uses it, and
		// without its key the lockpicking window opens.
		[Fact]
		public void AClickOnALockedChestSendsTheSelectedMemberThereAndOpensTheLockpickingWindow()
		{
			ScriptManager.LoadScripts();
			TestEnvironment.Managers();
			GameObject game = new GameObject("t-use game"), hero = TestEnvironment.Character("player"), chest = TestEnvironment.Character("chest_locked");
			game.AddComponent<GameState>();
			try
			{
				GameState.PlayerCharacter = hero.GetComponent<Player>();
				PartyManager.Instance.AddToParty(hero, PartyMemberType.Primary, PartyMemberStatus.Active, PartyManager.AddToPartyFlags.None);
				PartyManager.Instance.ExclusiveSelectPartyMember(hero.GetComponent<PartyMember>());
				chest.transform.position = new Vector3(4f, 0f, 4f);
				FogOfWar.Instance.AddRevealer(true, 5f, chest.transform.position, null, false, true);
				PlayerLoop.RunFrame(0.1f);
				chest.GetComponent<Container>().TriggerUse();
				Assert.Equal(AIBehaviorType.UseObject, hero.GetComponent<AIController>().GetCurrentBehaviorType());
				for (int i = 0; i < 200 && !UILockpickingManager.Instance.WindowActive(); i++) PlayerLoop.RunFrame(0.1f);
				Assert.True(UILockpickingManager.Instance.WindowActive());
				Assert.InRange(Vector3.Distance(hero.transform.position, chest.transform.position), 0f, chest.GetComponent<Container>().UsableRadius);
			}
			finally
			{
				UILockpickingManager.Instance.HideWindow(true);
				PartyManager.Instance.RemoveFromParty(hero);
				Object.DestroyImmediate(hero);
				Object.DestroyImmediate(chest);
				Object.Destroy(game);
				PlayerLoop.RunFrame(0.1f);
			}
		}
	}
}
