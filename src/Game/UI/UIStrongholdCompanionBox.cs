/*
 * Shows one companion portrait in the stronghold picker. A click forwards PartyMember to the
 * picker unless the Unavailable marker is active. Select shows the Selected marker only when the
 * given object is PartyMember.
 */
using UnityEngine;

namespace Game.UI
{
	public class UIStrongholdCompanionBox : MonoBehaviour
    {
        public UITexture Icon;
        public GameObject Selected;
        public GameObject Unavailable;

        public GameObject PartyMember { get; private set; }

		private void Start ()
        {
            UIEventListener.Get(Icon.gameObject).onClick += OnChildClick;
        }

        private void OnChildClick(GameObject sender)
        {
            // The active flag of the Unavailable marker is the only gate, so a greyed-out portrait
            // never reaches the picker.
            if (!Unavailable.activeSelf)
            {
                UISingletonHudWindow<UIStrongholdCompanionPicker>.Instance.Select(PartyMember);
            }
        }

        public void Select(GameObject select)
        {
            Selected.SetActive(select == PartyMember);
        }

        public void Load(GameObject companion)
        {
        }
	}
}
