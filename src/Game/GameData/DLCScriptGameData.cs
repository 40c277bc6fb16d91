/*
 * Holds a record of four DLC script sets, LAX1 to LAX4, read from the attached DLCScriptData
 * component. Instance gives code the first such record from ResourceManager, and Empty is a shared
 * placeholder built on first use.
 */
using Onyx;

namespace Game.GameData
{
    public class DLCScriptGameData : GameDataObject
    {
        public const string DataTypeID = "19ad674a-9597-4567-8c7d-ee76f9f53115";
        public const string BundleName = "global";
        private static DLCScriptGameData s_empty = null;

        public static DLCScriptGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new DLCScriptGameData();
                    s_empty.InitEmptyGameDataObject();
                }

                return s_empty;
            }
        }

        private static DLCScriptGameData s_instance = null;
        /// <summary>
        /// A null result from the lookup is not cached, so the next access searches again.
        /// </summary>
        public static DLCScriptGameData Instance
        {
            get
            {
                if (s_instance == null)
                    s_instance = ResourceManager.GetFirstGameDataObject<DLCScriptGameData>();

                return s_instance;
            }
        }
        public DLCScriptData DLCScriptData { get; private set; }
        public DLCScriptSet LAX1ScriptSet => DLCScriptData.LAX1ScriptSet;
        public DLCScriptSet LAX2ScriptSet => DLCScriptData.LAX2ScriptSet;
        public DLCScriptSet LAX3ScriptSet => DLCScriptData.LAX3ScriptSet;
        public DLCScriptSet LAX4ScriptSet => DLCScriptData.LAX4ScriptSet;
        /// <summary>
        /// Falls back to DLCScriptData.Empty when no component is attached, so the four script-set
        /// properties still have an object to read.
        /// </summary>
        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();
            this.DLCScriptData = GetComponent(typeof(DLCScriptData)) as DLCScriptData;
            if (this.DLCScriptData == null)
                this.DLCScriptData = DLCScriptData.Empty;
        }
    }
}
