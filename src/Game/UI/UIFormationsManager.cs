/*
 * The formations window: the positions of the party in the chosen formation, which the player can
 * edit for the custom ones.
 */
using Onyx;

namespace Game.UI
{
	public class UIFormationsManager : UISingletonHudWindow<UIFormationsManager>
	{
		public UIFormationsManager()
		{
			WindowType = Game.GameData.WindowType.Formations;
		}

		public int ShownFormation { get; private set; } = -1;

		public void ShowFormation(int formation)
		{
			ShownFormation = formation;
			if (FormationManager.Instance)
				FormationManager.Instance.CurrentFormationIndex = formation;
			ShowWindow();
		}
	}
}
