/*
 * Defines an ability that is not ready unless its owner has an item in the grimoire-or-trinket
 * equipment slot. It also wraps the base ability's binary persistence with its own version number.
 */
using UnityEngine;
using Game.GameData;

namespace Game
{
    /// <summary>
    /// Generic Ability which causes a character to slam their grimoire.
    /// </summary>
    [System.Serializable]
    public class GrimoireSlam : GenericAbility
    {
        public static readonly System.Guid TypeID = new System.Guid("88e04010-aa15-427b-a7e9-415dcd67823c");
        /// <summary>
        /// Versions only this wrapper's layout; the base ability's version is stored separately
        /// inside the stream.
        /// </summary>
        public const int SaveVersion = 1;

        public GrimoireSlam()
        {
            // Nothing
        }

        #region IPersistentObject

        public override System.Guid GetTypeID()
        {
            return GrimoireSlam.TypeID;
        }

        public override int GetSaveVersion()
        {
            return GrimoireSlam.SaveVersion;
        }

        #endregion

        #region IPersistent and IPersistentJson

        [System.NonSerialized]
        int m_loadVersion; // Remembers during gameplay the loaded save version for backwards compatibility: assume saves are backwards compatible but not forwards.

        public override void Save(System.IO.BinaryWriter writer)
        {
            // Writes the base class's save version ahead of its data so that LoadVersion1 can hand
            // it back to base.Load. The two must keep this order.
            Onyx.PersistentUtils.WriteInt(writer, base.GetSaveVersion());
            base.Save(writer);
        }

        public override void SaveJson(System.Text.StringBuilder writer)
        {
            base.SaveJson(writer);
        }

        public override void Load(System.IO.BinaryReader reader, int version)
        {
            m_loadVersion = version;

            switch (m_loadVersion)
            {
                case 1:
                    LoadVersion1(reader);
                    break;
                default:
                    throw new System.Exception("Invalid version number " + version + " passed into GrimoireSlam.");
            }
        }

        public override void LoadJson(Newtonsoft.Json.JsonTextReader jsonReader)
        {
        }

        void LoadVersion1(System.IO.BinaryReader reader)
        {
            // This is the version Save wrote first. It belongs to the base ability, not to
            // GrimoireSlam, and is passed straight to base.Load.
            int version = Onyx.PersistentUtils.ReadInt(reader);
   
            base.Load(reader, version);
        }

        #endregion

        [System.Serializable]
        class PersistentData
        {
        }

        /// <summary>
        /// Checks to see if the given fields are ready or not.
        /// </summary>
        protected override void CalculateWhyNotReady()
        {
            // The base checks run first, and this adds one flag with a bitwise OR, so any flags
            // the base set stay intact.
            base.CalculateWhyNotReady();
            Equipment equipment = ComponentUtils.GetComponent<Equipment>(Owner);
            // Any item in the GrimoireOrTrinket slot passes this check. A missing Equipment
            // component, missing current items or an empty slot sets NoGrimoire.
            if (equipment == null || equipment.CurrentItems == null || equipment.CurrentItems.GrimoireOrTrinket == null)
            {
                m_whyNotReady |= NotReadyMask(NotReadyValue.NoGrimoire);
            }
        }
    }  // end GrimoireSlam
}  // end namespace
