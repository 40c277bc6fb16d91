/*
 * A party member's AI status.
 */
using System;
using System.Collections.Generic;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    public enum PartyMemberAIStatus
    {
    }
}
