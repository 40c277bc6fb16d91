/*
 * Holds the portrait texture for one recommended companion entry and has no behaviour of its own.
 */
namespace Game.UI
{
    using UnityEngine;

    public class UIRecommendedCompanionItem : MonoBehaviour
    {
        public UITexture Portrait;
    }
}
