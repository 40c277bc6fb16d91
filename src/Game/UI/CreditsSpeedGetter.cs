/*
 * Keeps the TextMeshPro label on this object showing the credits scroll multiplier: Start
 * subscribes to the scroll controller's speed-change event, and each event rewrites the label as
 * the multiplier followed by "x".
 */
namespace Game.UI
{
    using UnityEngine;
    using TMPro;

    public class CreditsSpeedGetter : MonoBehaviour
    {
        private void Start()
        {
            var scrollController = ResourceManager.FindObjectOfType<UIScrollController>();
            scrollController.OnSpeedChanged += OnSpeedChanged;
        }

        public void OnSpeedChanged()
        {
            var scrollController = ResourceManager.FindObjectOfType<UIScrollController>();

            var creditsSpeedText = GetComponent<TextMeshPro>();
            creditsSpeedText.text = scrollController.GetYSpeedMultiplier().ToString() + "x";
        }
    }
}
