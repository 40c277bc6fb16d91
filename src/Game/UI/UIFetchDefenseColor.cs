/*
 * Tints the widget, and the optional image button, on this object with the color for DefenseType;
 * this happens once in Awake, so later changes to DefenseType show only after Awake runs again.
 */
using UnityEngine;
using Onyx;

namespace Game.UI {
  [ExecuteInEditMode]
  public class UIFetchDefenseColor : MonoBehaviour {

    public GameData.DefenseType DefenseType = GameData.DefenseType.None;
    
    private void Awake() {
      this.UpdateColor();
    }

    private void UpdateColor() {
      var color = UICharacterStatIconGetter.GetDefenseTypeColor(this.DefenseType);
      UIWidget widget = this.GetComponent<UIWidget>();
      if (widget) {
        widget.color = color;
      }
      // The image button is optional; when present, its neutral color gets the same tint.
      UIImageButtonRevised sprite = this.GetComponentUnlikely<UIImageButtonRevised>();
      if (sprite) {
        sprite.NeutralColor = color;
      }
    }
  }
}
