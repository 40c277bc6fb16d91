/*
 * The data of an encounter.
 */
using System;
using System.Collections.Generic;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    public class EncounterData
    {
    }
}
