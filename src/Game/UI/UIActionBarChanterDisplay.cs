/*
 * Shows the chanter's chant on the action bar: the chant ability's icon and name.
 */
using Onyx;
using TMPro;

namespace Game.UI
{
	public class UIActionBarChanterDisplay : OnyxBehavior
	{
		public UISprite Icon;
		public TMP_Text NameLabel;

		public ChanterTrait Chant { get; private set; }

		public void Load(ChanterTrait chant)
		{
			Chant = chant;
			if (Icon)
				InGameHUD.SetWidgetIcon(null, Icon, chant);
			if (NameLabel)
				NameLabel.text = chant != null ? IDisplayNameUtilities.GetName(chant) : string.Empty;
		}
	}
}
