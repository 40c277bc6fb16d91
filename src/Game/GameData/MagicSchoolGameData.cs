/*
 * Wraps a magic school's MagicSchoolComponent, exposing its display name and grimoire asset path.
 * It builds the IDisplayName and IIcon interfaces on top of those values. AssignComponentLinks
 * must run before the forwarding members are used, and it installs the empty component when none
 * is attached. Empty is a lazily created shared instance.
 */
using System.IO;
using Game.UI;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    public class MagicSchoolGameData : GameDataObject, IDisplayName, IIcon
    {
        public const string DataTypeID = "0bedb753-a11c-4419-a670-52d2cd92db7c";
        public const string BundleName = "gui";

        private static MagicSchoolGameData s_empty;

        public MagicSchoolComponent MagicSchoolComponent { get; private set; }

        /// <summary>
        /// A numeric value taken straight from the component, distinct from the resolved text that
        /// GetDisplayName returns.
        /// </summary>
        public int DisplayName { get { return this.MagicSchoolComponent.DisplayName; } }
        public string GrimoireNugget { get { return this.MagicSchoolComponent.GrimoireNugget; } }

        public MagicSchoolGameData() { }

        public static MagicSchoolGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new MagicSchoolGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                return s_empty;
            }
        }

        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();
            // find the MagicSchoolComponent for this object
            this.MagicSchoolComponent = this.GetComponent(typeof(MagicSchoolComponent)) as MagicSchoolComponent;
            if (this.MagicSchoolComponent == null)
            {
                this.MagicSchoolComponent = Game.GameData.MagicSchoolComponent.Empty;
            }
        }

        public string GetDisplayName()
        {
            return this.MagicSchoolComponent.GetDisplayName();
        }

        public string GetDisplayName(Gender gender)
        {
            return this.MagicSchoolComponent.GetDisplayName(gender);
        }

        #region IDisplayName
        /// <summary>
        /// IDisplayName entry point; routes to the gender-specific display name.
        /// </summary>
        public string GetName(Gender gender)
        {
            return GetDisplayName(gender);
        }
        #endregion

        #region IIcon
        public SpriteKey GetSpriteIcon()
        {
            // The sprite name is the grimoire path's file name with directory and extension
            // removed, looked up in the grimoire atlas. For example, a path of ui/school_fire.png
            // yields school_fire.
            return new SpriteKey(SingletonBehavior<Game.UI.UIAtlasManager>.Instance.Grimoire, Path.GetFileNameWithoutExtension(GrimoireNugget));
        }
        #endregion
    }
}
