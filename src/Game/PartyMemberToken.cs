/*
 * Identifies a party member by a type and two indexes held in one inner struct, and saves and
 * loads those three values in binary or JSON form for the save system. Properties read and write
 * the inner struct, so direct edits and loaded values share one store. Binary saving writes type,
 * primary index and secondary index in that order, and loading must read them back in the same
 * order. Equality, hashing and the two sort codes all derive from the same three values.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using Onyx;
using UnityEngine;

namespace Game
{
    [Serializable]
    public struct PartyMemberToken : IPersistentDataJson, IEquatable<PartyMemberToken>
    {
        [Serializable]
        private struct PersistentData
        {
            /// <summary>
            /// These fields carry the NonSerialized attribute, so they are stored only through
            /// Save, SaveJson and Load.
            /// </summary>
            [NonSerialized] public GameData.PartyMemberType MemberType;
            [NonSerialized] public int PrimaryIndex;
            [NonSerialized] public int SecondaryIndex;
        }

        [HideInInspector]
        private PersistentData m_persistentPartyMemberToken;

        /// <summary>
        /// Every struct field must be assigned here, so the secondary index and load version both
        /// start at 0.
        /// </summary>
        public PartyMemberToken(GameData.PartyMemberType memberType, int primaryIndex)
        {
            m_persistentPartyMemberToken.MemberType = memberType;
            m_persistentPartyMemberToken.PrimaryIndex = primaryIndex;
            m_persistentPartyMemberToken.SecondaryIndex = 0;
            m_loadVersion = 0;
        }
        public PartyMemberToken(GameData.PartyMemberType memberType, int primaryIndex, int secondaryIndex)
        {
            m_persistentPartyMemberToken.MemberType = memberType;
            m_persistentPartyMemberToken.PrimaryIndex = primaryIndex;
            m_persistentPartyMemberToken.SecondaryIndex = secondaryIndex;
            m_loadVersion = 0;
        }
        //
        // Constants
        // 
        public static readonly Guid TypeID = new Guid("99b994e6-d1c2-45d9-b16d-e9014466d283");
        public Guid GetTypeID() { return TypeID; }

        //
        // Versioning
        //
        // Save Data Version
        public const int SaveVersion = 1;
        public int GetSaveVersion() { return SaveVersion; }

        /// <summary>
        /// 仲間タイプ
        /// </summary>
        public GameData.PartyMemberType MemberType {
            get { return m_persistentPartyMemberToken.MemberType; }
            set { m_persistentPartyMemberToken.MemberType = value; }
        }
        
        /// <summary>
        /// 第一番号
        /// </summary>
        public int PrimaryIndex {
            get { return m_persistentPartyMemberToken.PrimaryIndex; }
            set { m_persistentPartyMemberToken.PrimaryIndex = value; }
        }
        /// <summary>
        /// 第二番号  Summonの番号など
        /// </summary>
        public int SecondaryIndex
        {
            get { return m_persistentPartyMemberToken.SecondaryIndex; }
            set { m_persistentPartyMemberToken.SecondaryIndex = value; }
        }

        // Save state when Load Version.
        [NonSerialized]
        private int m_loadVersion;

        public void PreSave()
        {
        }

        public void PostLoad()
        {
        }

        public bool ShouldSave() { return true; }

        public void Save(BinaryWriter writer)
        {
            // Field order here must match LoadVersion1: enum first, then primary index, then
            // secondary index.
            Onyx.PersistentUtils.WriteEnum(writer, m_persistentPartyMemberToken.MemberType);
            Onyx.PersistentUtils.WriteInt(writer, m_persistentPartyMemberToken.PrimaryIndex);
            Onyx.PersistentUtils.WriteInt(writer, m_persistentPartyMemberToken.SecondaryIndex);
        }

        /// <summary>
        /// Writes only the three comma-separated key/value pairs, without enclosing braces.
        /// </summary>
        public void SaveJson(System.Text.StringBuilder writer)
        {
            Onyx.PersistentUtils.WriteJsonEnum(writer, "MemberType", m_persistentPartyMemberToken.MemberType);
            Onyx.PersistentUtils.WriteJsonComma(writer);
            Onyx.PersistentUtils.WriteJsonInt(writer, "PrimaryIndex", m_persistentPartyMemberToken.PrimaryIndex);
            Onyx.PersistentUtils.WriteJsonComma(writer);
            Onyx.PersistentUtils.WriteJsonInt(writer, "SecondaryIndex", m_persistentPartyMemberToken.SecondaryIndex);
        }

        public void Load(BinaryReader reader, int version)
        {
            m_loadVersion = version;
            // Registration happens before the version check, so the token is registered even when
            // the version is then rejected.
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);

            switch (m_loadVersion)
            {
                // Only version 1 is accepted; any other version throws.
                case SaveVersion:
                    LoadVersion1(reader);
                    break;
                default:
                    throw new Exception("Invalid version number " + version + " passed into PartyMemberToken.");
            }
        }

        public void LoadJson(JsonTextReader jsonReader)
        {
            // No version reaches this method, so the registration uses the current SaveVersion.
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, SaveVersion);
        }

        private void LoadVersion1(BinaryReader reader)
        {
            m_persistentPartyMemberToken.MemberType = (Game.GameData.PartyMemberType)Onyx.PersistentUtils.ReadEnum(reader, typeof(Game.GameData.PartyMemberType));
            m_persistentPartyMemberToken.PrimaryIndex = Onyx.PersistentUtils.ReadInt(reader);
            m_persistentPartyMemberToken.SecondaryIndex = Onyx.PersistentUtils.ReadInt(reader);
        }

        public bool IsTokenValid()
        {
            // Only the type is checked, so an Undefined token counts as invalid whatever its
            // indexes are.
            return MemberType != GameData.PartyMemberType.Undefined;
        }

        public static readonly PartyMemberToken InvalidToken = new PartyMemberToken(GameData.PartyMemberType.Undefined, -1);
        
        public bool Equals(PartyMemberToken other)
        {
            return this.MemberType == other.MemberType && this.PrimaryIndex == other.PrimaryIndex && this.SecondaryIndex == other.SecondaryIndex;
        }

        /// <summary>
        /// A null or any non-token object compares unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is PartyMemberToken)) return false;
            return Equals((PartyMemberToken)obj);
        }
        public override int GetHashCode()
        {
            // Uses the same three fields as Equals, so equal tokens always hash alike; for
            // example, primary 1 and secondary 0 give the type's hash plus 13.
            int codeMemberType = MemberType.GetHashCode();
            int codePrimaryIndex = 13 * PrimaryIndex;
            int codeSecondaryIndex = 17 * SecondaryIndex;
            return codeMemberType + codePrimaryIndex + codeSecondaryIndex;
        }

        /// <summary>
        /// Ignores the secondary index, so summons that share a type and primary index get the same
        /// code; for example, type value 2 with primary 3 gives 20000 + 300 = 20300.
        /// </summary>
        public int GetFormationSortCode()
        {
            int codeMemberType = (int)MemberType * 10000;
            int codePrimaryIndex = PrimaryIndex * 100;
            return codeMemberType + codePrimaryIndex;
        }
    
        /// <summary>
        /// Adds the secondary index to the formation code, so in the same example a secondary index
        /// of 5 gives 20305. Ordering by type, then primary, then secondary holds only while both
        /// indexes stay between 0 and 99.
        /// </summary>
        public int GetPriorityCode()
        {
            return (int)MemberType * 10000 + PrimaryIndex * 100 + SecondaryIndex;
        }

        /// <summary>
        /// Both operators delegate to Equals, so they compare all three fields.
        /// </summary>
        public static bool operator ==(PartyMemberToken first, PartyMemberToken second)
        {
            return first.Equals(second);
        }

        public static bool operator !=(PartyMemberToken first, PartyMemberToken second)
        {
            return !first.Equals(second);
        }

        public override string ToString()
        {
            // Every Undefined token prints the same text, including InvalidToken.
            if (MemberType == GameData.PartyMemberType.Undefined)
            {
                return "Undefined";
            }
            string memberStr =  MemberType.ToString() + "_" + PrimaryIndex.ToString();
            // Only summons append the secondary index, as in "Summon_3_1"; other types print two
            // parts, such as a type name followed by "_3".
            if (MemberType == GameData.PartyMemberType.Summon)
            {
                memberStr = memberStr + "_" + SecondaryIndex.ToString();
            }
            return memberStr;
        }
    }
}
