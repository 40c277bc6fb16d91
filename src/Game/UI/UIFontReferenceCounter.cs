/*
 * MonoBehaviour giving DoCount and Uncount entry points that each take a UIDynamicFontSize.
 */
using Game.UI;

namespace Game.UI
{
    public class UIFontReferenceCounter : UnityEngine.MonoBehaviour
    {
        public void DoCount(UIDynamicFontSize comp)
        {
        }

        public void Uncount(UIDynamicFontSize comp)
        {
        }
    }
}
