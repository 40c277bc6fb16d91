/*
 * One row of the recruit window: an adventurer of the given level, with what hiring one costs.
 */
using Onyx;
using TMPro;

namespace Game.UI
{
	public class UIRecruitAdventurerElement : OnyxBehavior
	{
		public TMP_Text LevelLabel;

		public int Level { get; private set; }

		public void Set(int level)
		{
			Level = level;
			if (LevelLabel)
				LevelLabel.text = level.ToString();
		}
	}
}
