/*
 * Drives an ability-bar button that fades its icon in and spins it while the selected character
 * can empower and has empower points, and fades it out otherwise. A summoner's stats are used when
 * the selection has one. Each update steps the icon alpha by unscaled delta time. It spins faster
 * and shows the "EmpowerOn" background while the button is hovered or the cursor is in an
 * empowering mode. TriggerHover records hover state in a field that the update reads.
 */
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI
{
  public class UIAbilityBarEmpowerButton : UIAbilityBarButton
  {
    private bool m_hovering;
    public float DefaultRotateEffectSpeed = 0.5f;
    public float ActiveRotateEffectSpeed = 1f;
		protected override void OnyxEnable()
		{
			base.OnyxEnable();
			// One update runs first, and then the alpha is snapped to fully shown or hidden, so
			// re-enabling never replays the fade.
			this.OnyxUpdate();
			if (this.CanEmpower() && this.GetEmpowerPoints() > 0)
				this.IconSprite.alpha = 1f;
			else
				this.IconSprite.alpha = 0.0f;
		}

		protected override void OnyxUpdate()
    {
      base.OnyxUpdate();

      if (GameState.IsLoading)
        return;

      if (!this.ParentSelector.SelectedObject)
        return;

			UISprite background = this.Background as UISprite;
			if (this.CanEmpower() && this.GetEmpowerPoints() > 0)
      {
        if (this.IconSprite.alpha < 1.0)
          this.IconSprite.alpha = Mathf.Min(1f, this.IconSprite.alpha + TimeController.UnscaledDeltaTime);
        if (this.m_hovering || GameCursor.CurrentMode == GameCursor.InputMode.Empowering || GameCursor.CurrentMode == GameCursor.InputMode.EmpoweredCasting)
        {
          // Degrees per second are 360 × speed: the active default of 1 gives one turn per second,
          // and the idle default of 0.5 gives half a turn.
          this.IconSprite.transform.Rotate(new Vector3(0.0f, 0.0f, 360f * this.ActiveRotateEffectSpeed * TimeController.UnscaledDeltaTime));
          background.spriteName = "EmpowerOn";
        }
        else
        {
          this.IconSprite.transform.Rotate(new Vector3(0.0f, 0.0f, 360f * this.DefaultRotateEffectSpeed * TimeController.UnscaledDeltaTime));
          background.spriteName = "EmpowerOff";
        }
      }
      else
      {
        background.spriteName = "EmpowerOff";
        if (this.IconSprite.alpha > 0.0)
          this.IconSprite.alpha = Mathf.Max(0.0f, this.IconSprite.alpha - TimeController.UnscaledDeltaTime);
      }
    }

    public override void TriggerHover(bool over)
    {
      base.TriggerHover(over);
      this.m_hovering = over;
    }

    private bool CanEmpower()
    {
      GameObject gameObject = ComponentUtils.GetGameObject(ParentSelector.SelectedObject);
      GameObject summoner = SummonedCharacter.FindAnimalCompanionSummoner(gameObject);
      CharacterStats component = ComponentUtils.GetComponent<CharacterStats>(summoner);
      // When summoner stats are found they decide alone; the selected object's own flag is
      // consulted only when they are absent.
      if (component && component.CanEmpower || !component && this.ParentSelector.SelectedObject != null && this.ParentSelector.SelectedObject.CanEmpower)
        return true;
      return false;
    }

		private OnyxInt GetEmpowerPoints()
		{
			CharacterStats characterStats = null;
			if (this.ParentSelector.SelectedObject != null)
				characterStats = ComponentUtils.GetComponent<CharacterStats>(SummonedCharacter.FindSummoner(this.ParentSelector.SelectedObject.gameObject));
			if (characterStats != null)
				return characterStats.EmpowerPoints;
			// With no summoner stats, the selected object's own points are returned.
			return this.ParentSelector.SelectedObject.EmpowerPoints;
		}
  }
}
