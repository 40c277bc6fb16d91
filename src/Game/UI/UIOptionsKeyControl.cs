/*
 * Holds a key binding row's label, collider and blink tween.
 */
using Onyx;
using TMPro;
using UnityEngine;


namespace Game.UI
{
public class UIOptionsKeyControl : MonoBehaviour
{
    public TextMeshPro Label;
    public Collider Collider;
    public UITweener BlinkTween;
}
}
