/*
 * Lets any object supply an icon as a SpriteKey, and keeps one shared delegate for that call.
 */
using System;
using Game;
using Game.GameData;
using UnityEngine;

/// <summary>
/// Provides a generic interface for any object used to display an icon.
/// </summary>
public interface IIcon
{
    /// <summary>
    /// Returns the valid sprite and atlas name combination for this icon.
    /// </summary>
    SpriteKey GetSpriteIcon();
}

/// <summary>
/// Provides helper methods for IIcon use.
/// </summary>
public static class IIconUtility
{
    public static readonly Func<IIcon, SpriteKey> GetSpriteIconFunc;

    /// <summary>
    /// Built once so callers reuse one delegate instead of converting the method group each time.
    /// </summary>
    static IIconUtility()
    {
        GetSpriteIconFunc = GetSpriteIconLambda;
    }

    public static SpriteKey GetSpriteIconLambda(IIcon instance)
    {
        return instance.GetSpriteIcon();
    }
}
