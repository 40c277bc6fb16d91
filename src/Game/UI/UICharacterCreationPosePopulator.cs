/*
 * Creates one pose setter per personality marked available in character creation and gives each
 * clone the personality at its index.
 */
using System.Collections.Generic;
using System.Linq;
using Game.GameData;

namespace Game.UI
{
    public class UICharacterCreationPosePopulator : UIPopulator
    {
        private static readonly List<PersonalityGameData> s_personalityGameData = new List<PersonalityGameData>();

        /// <summary>
        /// Each read refills the shared static buffer from game data and returns a new filtered
        /// list. The count in OnyxAwake and the index in ActivateClone therefore both come from a
        /// fresh query, and they line up while the data is unchanged.
        /// </summary>
        private static List<PersonalityGameData> s_defaultPoses
        {
            get
            {
                s_personalityGameData.Clear();
                ResourceManager.GetGameDataObjects(s_personalityGameData);
                return s_personalityGameData.Where(s_validInCharacterCreation).ToList();
            }
        }

        private static System.Func<PersonalityGameData, bool> s_validInCharacterCreation = personality => personality.AvailableInCharacterCreation;

        private CharacterCreationCharacter m_character { get { return UICharacterCreationManager.Instance.ActiveCharacter; } }

        protected override void OnyxAwake()
        {
            base.OnyxAwake();

            ClearClones();
            Populate(s_defaultPoses.Count());
        }

        public override UnityEngine.GameObject ActivateClone(int index)
        {
            var activeObject = base.ActivateClone(index);

            var setter = activeObject.GetComponent<UICharacterCreationPoseSetter>();
            setter.Pose = s_defaultPoses[index];

            return activeObject;
        }
    }
}
