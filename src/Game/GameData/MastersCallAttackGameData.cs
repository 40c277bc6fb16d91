/*
 * Attack data for a teleport-based attack that adds a MastersCallAttackComponent on top of what
 * TeleportAttackGameData links. AssignComponentLinks runs the base linking first, then finds this
 * component or installs the shared empty one. The lazily created Empty instance serves as the
 * fallback for unresolved references.
 */
using UnityEngine;

namespace Game.GameData
{
    public class MastersCallAttackGameData : TeleportAttackGameData
    {
        public const string DataTypeID = "50f126b7-2fd5-41a9-a357-2bef574dada5";
        public const string BundleName = "attacks";

        private static MastersCallAttackGameData s_empty;

        public MastersCallAttackComponent MastersCallAttackComponent { get; private set; }

        public MastersCallAttackGameData() { }

        public static MastersCallAttackGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new MastersCallAttackGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                return s_empty;
            }
        }

        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();
            // find the MastersCallAttackComponent for this object
            MastersCallAttackComponent = GetComponent(typeof(MastersCallAttackComponent)) as MastersCallAttackComponent;
            if (MastersCallAttackComponent == null)
            {
                // A missing component is replaced by the empty one, so the property is never null
                // after linking.
                MastersCallAttackComponent = Game.GameData.MastersCallAttackComponent.Empty;
            }
        }
    }
}
