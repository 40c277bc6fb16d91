/*
 * Maps each value of the special-type enum to a reserved Guid, and keeps one live GameDataObject
 * per type in a static table filled by Add and cleared by Remove or Reset. Lookups by Guid first
 * check whether the id is one of the reserved ones and, if so, return whatever object is currently
 * mapped. Any other id goes to ResourceManager.
 */
using System;
using Onyx;
using UnityEngine;

namespace Game
{
    public static class SpecialGameDataID
    {
        public enum SpecialGameDataType
        {
            Invalid,
            InteractionSelected,
            ActivePlayerShip,

            Count
        }

        /// <summary>
        /// InvalidGuid sits at index 0 of SpecialIDs, so it resolves to SpecialGameDataType.Invalid
        /// just like an unknown id.
        /// </summary>
        public static readonly Guid InvalidGuid = new Guid("12345678-1234-1234-1234-123456789abc");
        public const string InvalidString = "12345678-1234-1234-1234-123456789abc";

        public static readonly Guid InteractionSelectedGameDataGuid = new Guid("e12991c5-0000-0000-0000-000000000001");
        public const string InteractionSelectedGameDataString = "e12991c5-0000-0000-0000-000000000001";

        public static readonly Guid ActivePlayerShipGameDataGuid = new Guid("81433b00-5819-0000-0000-000000000001");
        public const string ActivePlayerShipGameDataString = "81433b00-5819-0000-0000-000000000001";





        /// <summary>
        /// Position in this array must equal the enum's integer value, because GetSpecialGuid and
        /// GetSpecialType both convert between the two by index. A new enum member needs its Guid
        /// inserted at the matching position.
        /// </summary>
        public static Guid[] SpecialIDs = {
            InvalidGuid,
            InteractionSelectedGameDataGuid,
            ActivePlayerShipGameDataGuid
        };

        /// <summary>
        /// Sized by Count so there is one slot per enum value. A slot is null until Add fills it.
        /// </summary>
        static GameDataObject[] s_currentMappings = new GameDataObject[(int)SpecialGameDataType.Count];

        public static Guid GetSpecialGuid(SpecialGameDataType type)
        {
            return SpecialIDs[(int)type];
        }

        public static SpecialGameDataType GetSpecialType(Guid id)
        {
            for (int i = 0; i < SpecialIDs.Length; ++i)
            {
                if (SpecialIDs[i] == id)
                {
                    // Position i in SpecialIDs is the enum value. For example, a match at index 2
                    // returns ActivePlayerShip.
                    return (SpecialGameDataType)i;
                }
            }

            return SpecialGameDataType.Invalid;
        }

        public static void Add(GameDataObject obj, SpecialGameDataType type)
        {
            s_currentMappings[(int)type] = obj;
        }

        public static void Remove(SpecialGameDataType type)
        {
            s_currentMappings[(int)type] = null;
        }

        public static void Reset()
        {
            for (int i = 0; i < s_currentMappings.Length; ++i)
            {
                s_currentMappings[i] = null;
            }
        }

        public static T GetGameDataObject<T>(SpecialGameDataType type) where T : GameDataObject
        {
            // The `as` cast yields null both when the slot is empty and when the stored object is
            // not a T.
            return s_currentMappings[(int)type] as T;
        }

        public static T GetGameDataObject<T>(Guid id) where T : GameDataObject
        {
            SpecialGameDataType type = GetSpecialType(id);
            // Invalid is also what GetSpecialType returns for InvalidGuid, so InvalidGuid skips
            // the mapping table and is looked up through ResourceManager.
            if (type != SpecialGameDataType.Invalid)
            {
                return GetGameDataObject<T>(type);
            }
            else
            {
                return ResourceManager.GetGameDataObject<T>(id);
            }
        }
    } //end class SpecialGameDataID 
} //end namespace Game
