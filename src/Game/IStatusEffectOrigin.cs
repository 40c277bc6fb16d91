/*
 * Full contract for a status-effect source: adds an owner GameObject, a duration override, a clear
 * callback and extra keywords to the lighter origin, keyword, identity, name and icon contracts.
 */
using System.Collections.Generic;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game
{
    public interface IStatusEffectOrigin : IKeywordSource, IUniqueID, IStatusEffectOriginLite, IDisplayName, IIcon
    {
        IStatusEffectOrigin GetOrigin();

        GameObject GetStatusEffectOriginGameObjectOwner();

        float GetStatusEffectDurationOverride();

        void OnEffectClear(StatusEffectInstance statusEffect);

        bool HasAdditionalStatusEffectKeyword(KeywordGameData keyword);

        IEnumerable<KeywordGameData> GetAdditionalStatusEffectKeywords();
    }
}
