/*
 * Data object that adds extra ability unlocks to a base progression table named by BaseTable.
 * BaseProgressionTableGameData.GetAbilities gathers every append object whose BaseTable is that
 * table and appends its AbilityUnlocks after the table's own. All values come from the attached
 * BaseProgressionTableAppendComponent, linked in AssignComponentLinks.
 */
using Onyx;

namespace Game.GameData
{
    public class BaseProgressionTableAppendGameData : GameDataObject
    {
        public const string DataTypeID = "9c737ec5-6959-404b-83ce-cdf57373c908";
        public const string BundleName = "progressiontables";

        public BaseProgressionTableAppendGameData() { }

        public static BaseProgressionTableAppendGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new BaseProgressionTableAppendGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                return s_empty;
            }
        }

        private static BaseProgressionTableAppendGameData s_empty = null;

        public BaseProgressionTableAppendComponent BaseProgressionTableAppendComponent { get; private set; }

        public BaseProgressionTableGameData BaseTable { get { return BaseProgressionTableAppendComponent.BaseTable; } }
        public System.Guid BaseTableID { get { return BaseProgressionTableAppendComponent.BaseTableID; } }

        public UnlockableAbility[] AbilityUnlocks { get { return BaseProgressionTableAppendComponent.AbilityUnlocks; } }

        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();

            // A missing component is replaced by BaseProgressionTableAppendComponent.Empty, so
            // BaseTable, BaseTableID and AbilityUnlocks never read through null once links are
            // assigned.
            BaseProgressionTableAppendComponent = GetComponent(typeof(BaseProgressionTableAppendComponent)) as BaseProgressionTableAppendComponent;
            if (BaseProgressionTableAppendComponent == null)
                BaseProgressionTableAppendComponent = Game.GameData.BaseProgressionTableAppendComponent.Empty;
        }
    }
}
