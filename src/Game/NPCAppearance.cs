/*
 * The look of a character: gender, race, colours and the pieces its model is built from.
 */
using System;
using System.Collections.Generic;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game
{
    public class NPCAppearance : OnyxBehavior
    {
    }
}
