/*
 * Wraps a MetaTeamComponent that groups a list of teams and exposes that list as TeamList.
 * AssignComponentLinks must run first; it installs the shared empty component when none is
 * attached, and Empty provides a lazily created fallback instance.
 */
using System.Collections.Generic;
using Onyx;

namespace Game.GameData
{
    public class MetaTeamGameData : GameDataObject
    {
        public const string DataTypeID = "61f29beb-f84d-4fd6-ae57-d2d08e49e917";
        public const string BundleName = "factions";

        private static MetaTeamGameData s_empty;

        public MetaTeamComponent MetaTeamComponent { get; private set; }

        public MetaTeamGameData() { }

        public static MetaTeamGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new MetaTeamGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                return s_empty;
            }
        }

        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();
            // find the MetaTeamComponent for this object
            this.MetaTeamComponent = this.GetComponent(typeof(MetaTeamComponent)) as MetaTeamComponent;
            if (this.MetaTeamComponent == null)
            {
                this.MetaTeamComponent = Game.GameData.MetaTeamComponent.Empty;
            }
        }

        /// <summary>
        /// Forwarded from the component; a read before AssignComponentLinks would dereference a
        /// null component.
        /// </summary>
        public List<TeamGameData> TeamList { get { return this.MetaTeamComponent.TeamList; } }
    }
}
