/*
 * Lets the world-map player pick up a loot list once and then removes the icon. Arrive passes the
 * loot list, this object and the player character to the loot generator, then sets a looted flag.
 * That flag hides the icon from the map, destroys it after a fade-out, and destroys it on start
 * when it was already set. The flag sits in a nested holder that Unity does not serialize, so it
 * survives only through the binary Save and Load pair, which must keep the same field order.
 */
namespace Game
{
    using Game.GameData;
    using Newtonsoft.Json;
    using Onyx;
    using System;
    using System.IO;
    using System.Text;
    using UnityEngine;

    [Serializable, ClassTooltip("A world map icon that grants the player items and then destroys itself.")]
    public class WorldMapAutoLootContainer : WorldMapPersistentUsable
    {
        public static readonly Guid TypeID = new Guid("62DDB748-A34F-4F28-85C8-3FD4F35DB65D");
        public const int SaveVersion = 1;
        [SerializeField]
        private LootListGameDataReference m_lootList = new LootListGameDataReference();
        [NonSerialized]
        private int m_loadVersion;
        [HideInInspector]
        private PersistentData m_persistentWorldMapAutoLootContainer = new PersistentData();

        protected override void OnFadeFinished(bool fadingOut)
        {
            base.OnFadeFinished(fadingOut);
            // Destroys only on a fade-out that follows looting; a fade-in, or an icon not yet
            // looted, leaves the object alive.
            if (fadingOut && this.IsLooted)
            {
                ResourceManager.DestroyGameObject(base.gameObject);
            }
        }

        protected override void OnyxStart()
        {
            base.OnyxStart();
            // Covers icons restored from a save with the flag already set, so a looted icon never
            // reappears in the scene.
            if (this.IsLooted)
            {
                ResourceManager.DestroyGameObject(base.gameObject);
            }
        }

        public override bool Arrive(WorldMapInteractionPoint interactionPoint)
        {
            if (!base.Arrive(interactionPoint))
            {
                return false;
            }
            if (!this.IsLooted)
            {
                AutoLootContainer.GenerateLoot(this.m_lootList.Data, base.gameObject, GameState.PlayerCharacter.gameObject, TransformUtils.GetGenericRandomSeed(base.transform));
                // The flag is set right after generation, so any later arrival passes base.Arrive
                // but grants nothing.
                this.IsLooted = true;
            }
            return true;
        }

        public override Guid GetTypeID() => 
            TypeID;

        public override int GetSaveVersion() => 
            1;

        public override void Save(BinaryWriter writer)
        {
            // Binary layout is the base class's save version, then the base data, then the looted
            // bool; LoadVersion1 reads the same three values in that order.
            PersistentUtils.WriteInt(writer, base.GetSaveVersion());
            base.Save(writer);
            PersistentUtils.WriteBool(writer, this.m_persistentWorldMapAutoLootContainer.IsLooted);
        }

        public override void SaveJson(StringBuilder writer)
        {
            base.SaveJson(writer);
            PersistentUtils.WriteJsonBool(writer, "IsLooted", this.m_persistentWorldMapAutoLootContainer.IsLooted);
        }

        public override void Load(BinaryReader reader, int version)
        {
            this.m_loadVersion = version;
            // Only version 1 is understood; any other value throws, which aborts loading this
            // object.
            switch (this.m_loadVersion)
            {
                case 1:
                    this.LoadVersion1(reader);
                    return;
            }
            throw new Exception("Invalid version number " + version + " passed into WorldMapAutoLootContainer.");
        }

        private void LoadVersion1(BinaryReader reader)
        {
            // This inner number is the base class's version written first by Save, separate from
            // the outer version passed into Load.
            int version = PersistentUtils.ReadInt(reader);
            base.Load(reader, version);
            this.m_persistentWorldMapAutoLootContainer.IsLooted = PersistentUtils.ReadBool(reader);
        }

        public override void LoadJson(JsonTextReader jsonReader)
        {
        }

        private bool IsLooted
        {
            get => 
                this.m_persistentWorldMapAutoLootContainer.IsLooted;
            set => 
                this.m_persistentWorldMapAutoLootContainer.IsLooted = value;
        }

        public override GameCursor.CursorType HoverCursor =>
            GameCursor.CursorType.Loot;

        public override bool IsVisibleOnMap =>
            (base.IsVisibleOnMap && !this.IsLooted);

        protected override bool StopAudioOnUnload =>
            false;

        [Serializable]
        private class PersistentData
        {
            /// <summary>
            /// Unity does not serialize this, so a scene instance starts with the default false and
            /// gets a saved value only through Load.
            /// </summary>
            [NonSerialized]
            public bool IsLooted;
        }
    }
}
