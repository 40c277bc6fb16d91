/*
 * A container of loot (a chest, a corpse's remains): an OCL whose items the party takes through
 * the loot window, which opening it shows. Dropped containers can be looted by walking near them and vanish when emptied.
 */
using System.Collections.Generic;
using Game.GameData;
using Game.UI;
using Onyx;
using UnityEngine;

namespace Game
{
    public class Container : OCL
    {
        public static new readonly System.Guid TypeID = new System.Guid("fa3017ff-8219-48b2-a336-62b31f385cb7");
        public override System.Guid GetTypeID() { return TypeID; }
        public static List<Container> AllContainers = new List<Container>();

        public bool AreaLootable;
        public bool DeleteMeIfEmpty;
        public bool HasInteracted;
        public string ManualLabelName;
        public GameObject NotEmptyVFX;
        public TeamGameData OwnerTeam;

        protected override void OnyxEnable() { base.OnyxEnable(); if (!AllContainers.Contains(this)) AllContainers.Add(this); }
        protected override void OnyxDisable() { AllContainers.Remove(this); base.OnyxDisable(); }

        public override bool Open(GameObject user, bool ignoreLock)
        {
            if (!base.Open(user, ignoreLock)) return false;
            HasInteracted = true;
            UILootManager loot = UISingletonHudWindow<UILootManager>.Instance;
            loot.IsPickpocketing = false;
            loot.SetData(ComponentUtils.GetComponent<PartyMember>(user), GetComponent<BaseInventory>(), null);
            loot.ShowWindow();
            return true;
        }
    }
}
