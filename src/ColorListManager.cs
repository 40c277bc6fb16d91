/*
 * Serves per-subrace skin, hair and eye color lists plus one shared list for major and minor
 * colors, all held in static fields. GetColorList loads the lists on its first call during play,
 * then picks a list by color type and, for subrace-dependent types, by the subrace's numeric type.
 * Load fills or refreshes the lists from NPCAppearanceOptionsGameData.Instance and can be called
 * again to reload them.
 */
using Game;
using Game.GameData;
using System;

public static class ColorListManager
{
    #region Methods

    /// <summary>
    /// Major and minor share one list, so this returns the same object as GetMajorColorList; the
    /// subrace argument plays no part for these types.
    /// </summary>
    public static ColorList GetMinorColorList()
    {
        return GetColorList(CharacterColorType.Minor, SubraceGameData.Empty);
    }

    public static ColorList GetMajorColorList()
    {
        return GetColorList(CharacterColorType.Major, SubraceGameData.Empty);
    }

    public static ColorList GetColorList(CharacterColorType pickerType, SubraceGameData subrace)
    {
        // Loading happens only in play mode; outside it the lists stay as they are, which is null
        // until Load has been called directly.
        if (UnityEngine.Application.isPlaying
            && !s_loaded)
        {
            Load();
            s_loaded = true;
        }

        switch (pickerType)
        {
            case CharacterColorType.Skin:
            case CharacterColorType.Hair:
            case CharacterColorType.Hair2:
            case CharacterColorType.Eye:
                // The subrace type's numeric value is the array slot, e.g. type 5 reads
                // listing[5]; slot 0 is never filled by Load, so it yields null, as does an empty
                // list or an index of 23 or more.
                int length = (int)subrace.Type;
                var listing = GetSubraceColorLists(pickerType);
                if (length < listing.Length && listing[length] != null && listing[length].GetNumColors() > 0)
                {
                    return listing[(int)subrace.Type];
                }
                return null;
            case CharacterColorType.Major:
            case CharacterColorType.Minor:
                return s_majorColorList;
            case CharacterColorType.Skin2:
                return ColorListManager.GetColorList(CharacterColorType.Skin, subrace);
        }

        // Any other color type has no list here and gets null.
        return null;
    }

    private static ColorList[] GetSubraceColorLists(CharacterColorType pickerType)
    {
        // Grab the right subrace color list based on the color type.
        switch (pickerType)
        {
            case CharacterColorType.Hair:
            case CharacterColorType.Hair2:
                return s_hairColorLists;
            case CharacterColorType.Skin:
            case CharacterColorType.Skin2:
                return s_skinColorLists;
            case CharacterColorType.Eye:
                return s_eyeColorLists;
            case CharacterColorType.Major:
            case CharacterColorType.Minor:
                throw new System.InvalidOperationException();
            default:
                throw new System.NotImplementedException();
        }
    }

    /// <summary>
    /// Existing ColorList objects are refilled with Set rather than replaced, so a list handed out
    /// earlier is still the same object after a reload.
    /// </summary>
    public static void Load()
    {
        Game.GameData.NPCAppearanceOptionsGameData data = Game.GameData.NPCAppearanceOptionsGameData.Instance;

        if (s_majorColorList == null)
        {
            s_majorColorList = new ColorList(data.MajorColorList);
        }
        else
        {
            s_majorColorList.Set(data.MajorColorList);
        }

        // Slots 1 to 22 are filled, one per subrace value cast from i; the upper bound matches the
        // 23-entry arrays.
        for (int i = 1; i < 23; ++i)
        {
            SubraceAppearanceData subraceAppearance = data.GetSubraceAppearanceData(CustomGameDataLookup.GetSubrace((Game.GameData.Subrace)i));
            if (s_hairColorLists[i] == null)
            {
                s_hairColorLists[i] = new ColorList(subraceAppearance.HairColors);
            }
            else
            {
                s_hairColorLists[i].Set(subraceAppearance.HairColors);
            }

            if (s_skinColorLists[i] == null)
            {
                s_skinColorLists[i] = new ColorList(subraceAppearance.SkinColors);
            }
            else
            {
                s_skinColorLists[i].Set(subraceAppearance.SkinColors);
            }

            if (s_eyeColorLists[i] == null)
            {
                s_eyeColorLists[i] = new ColorList(subraceAppearance.EyeColors);
            }
            else
            {
                s_eyeColorLists[i].Set(subraceAppearance.EyeColors);
            }
        }

        if (s_tattooColorList == null)
        {
            s_tattooColorList = new ColorList(data.TattooColorList);
        }
        else
        {
            s_tattooColorList.Set(data.TattooColorList);
        }
    }
    #endregion

    /// <summary>
    /// Set only by GetColorList after it loads in play mode; a direct Load call leaves it false, so
    /// the next play-mode lookup loads again.
    /// </summary>
    private static bool s_loaded = false;

    /// <summary> Major object colors list. </summary>
    private static ColorList s_majorColorList = null;

    /// <summary> Hair colors list. </summary>
    private static ColorList[] s_hairColorLists = new ColorList[23];

    /// <summary> Skin colors list. </summary>
    private static ColorList[] s_skinColorLists = new ColorList[23];

    /// <summary> Eye colors list. </summary>
    private static ColorList[] s_eyeColorLists = new ColorList[23];

    /// <summary> Tattoo colors list. </summary>
    private static ColorList s_tattooColorList = null;
}
