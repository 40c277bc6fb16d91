/*
 * Holds a debug party setup record: a party level, a player string, party member references and
 * scripts to execute, all read from the attached DebugPartySetupComponent. AssignComponentLinks
 * must run before these are read. When no component is attached, it swaps in
 * DebugPartySetupComponent.Empty.
 */
using Onyx;

namespace Game.GameData
{
    public class DebugPartySetupGameData : GameDataObject
    {
        public const string DataTypeID = "fa15f74d-c179-4546-a118-932698d64a13";
        public const string BundleName = "characters";
        private static DebugPartySetupGameData s_empty = null;

        /// <summary>
        /// Built on first access and initialized before it is returned; later calls share it.
        /// </summary>
        public static DebugPartySetupGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new DebugPartySetupGameData();
                    s_empty.InitEmptyGameDataObject();
                }

                return s_empty;
            }
        }

        public DebugPartySetupComponent DebugPartySetupComponent { get; private set; }
        public int PartyLevel
        {
            get { return DebugPartySetupComponent.PartyLevel; }
        }
        public ExecScriptReferenceStructure[] ExecScripts
        {
            get { return DebugPartySetupComponent.ExecScripts; }
        }
        /// <summary>
        /// Returned as stored on the component; this class does not check or convert it.
        /// </summary>
        public string Player
        {
            get { return DebugPartySetupComponent.Player; }
        }
        public CharacterFilenameReference[] PartyMembers
        {
            get { return DebugPartySetupComponent.PartyMembers; }
        }
        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();
            this.DebugPartySetupComponent = GetComponent(typeof(DebugPartySetupComponent)) as DebugPartySetupComponent;
            if (this.DebugPartySetupComponent == null)
                this.DebugPartySetupComponent = DebugPartySetupComponent.Empty;
        }
    }
}
