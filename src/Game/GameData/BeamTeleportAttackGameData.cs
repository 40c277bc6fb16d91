/*
 * Describes a teleport attack that travels as a beam, adding four hit flags read from a
 * BeamTeleportAttackComponent and using two of them to add a line to the attack's tooltip effects.
 * BeamTeleportAttackGameData extends TeleportAttackGameData and links its own component after the
 * inherited links. In GetAdditionalEffects it appends its hit description after the base effects.
 * The serializable reference loads the data object by ID on first use, caches it, and falls back
 * to the shared Empty object when the lookup fails. It exposes the attack, teleport and beam
 * components of whatever it loaded, and an implicit conversion lets a reference be passed where
 * the data object is expected.
 */
using Newtonsoft.Json;
using System;
using UnityEngine;
using Onyx;

namespace Game.GameData
{
    public class BeamTeleportAttackGameData : TeleportAttackGameData
    {
        public const string DataTypeID = "4bf636a3-9ee8-44f6-b1ae-5fc664419bef";
        public const string BundleName = "attacks";

        public BeamTeleportAttackGameData()
        {
        }

        static BeamTeleportAttackGameData s_empty = null;
        public static BeamTeleportAttackGameData Empty
        {
            // setter for singeltons is not relevant
            get
            {
                // The object is created on first access and reused afterwards, so this getter
                // never returns null and callers can use it as a fallback without checks.
                if (s_empty == null)
                {
                    s_empty = new BeamTeleportAttackGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                return s_empty;
            }
        }

        /// <summary>
        /// This stays null until AssignComponentLinks has run, and every hit flag below reads
        /// through it.
        /// </summary>
        public BeamTeleportAttackComponent BeamTeleportAttackComponent { get; private set; }

        public bool HitWithPrimaryAttack
        {
            get { return this.BeamTeleportAttackComponent.HitWithPrimaryAttack; }
        }

        public bool HitWithSecondaryAttack
        {
            get { return this.BeamTeleportAttackComponent.HitWithSecondaryAttack; }
        }

        public bool HitTargetWithPrimaryAttack
        {
            get { return this.BeamTeleportAttackComponent.HitTargetWithPrimaryAttack; }
        }

        public bool HitTargetWithSecondaryAttack
        {
            get { return this.BeamTeleportAttackComponent.HitTargetWithSecondaryAttack; }
        }

        public override void AssignComponentLinks()
        {
            // The inherited links are assigned first, then this type's own component.
            base.AssignComponentLinks();

            // A missing component and a component of another type both become null through the as
            // cast and take the Empty fallback.
            this.BeamTeleportAttackComponent = this.GetComponent(typeof(BeamTeleportAttackComponent)) as BeamTeleportAttackComponent;
            if (this.BeamTeleportAttackComponent == null)
            {
                this.BeamTeleportAttackComponent = BeamTeleportAttackComponent.Empty;
            }
        }

        public override void GetAdditionalEffects(AttackBase instance, StringEffects stringEffects, GameObject character)
        {

            // Base effects are added first, so the beam's hit line follows them in stringEffects.
            base.GetAdditionalEffects(instance, stringEffects, character);

            // Only one description is chosen: both flags set gives string 1615, primary alone
            // gives 1616, and secondary alone or neither adds nothing. The entry is keyed by the
            // text that GetMainTargetString(instance) returns for AffectedTargetType.
            if (this.HitWithPrimaryAttack && this.HitWithSecondaryAttack)
            {
                StatBlockUtils.AddStringEffect(this.GetMainTargetString(instance).GetText(this.AffectedTargetType), new StringEffect(GuiStringTable.GetText(1615), null, true), stringEffects);
            }
            else if (this.HitWithPrimaryAttack)
            {
                StatBlockUtils.AddStringEffect(this.GetMainTargetString(instance).GetText(this.AffectedTargetType), new StringEffect(GuiStringTable.GetText(1616), null, true), stringEffects);
            }
        }
    }

    [System.Serializable]
    public class BeamTeleportAttackGameDataReference : GameDataReference
    {
        /// <summary>
        /// The array is parsed once and shared, and GetDataTypes hands out this same array.
        /// </summary>
        private static Guid[] s_dataTypeIDs = new Guid[] { new Guid(BeamTeleportAttackGameData.DataTypeID) };

        private BeamTeleportAttackGameData m_data = null;

        public BeamTeleportAttackGameDataReference()
        {
        }


        public override Guid[] GetDataTypes()
        {
            return s_dataTypeIDs;
        }

        protected override GameDataObject GetGameDataObject()
        {
            return Data;
        }

        // This class is special and assumes that a dataset must always be set unless ID == Empty
        public BeamTeleportAttackGameData Data
        {
            get
            {
                // The first read with no cached object loads it through AssignReference, and later
                // reads return the cache.
                if (m_data != null)
                {
                    // We have been assigned, we are good to go
                    return m_data;
                }

                AssignReference();

                return m_data;
            }
        }

        // This is a new implicit conversion operator
        public static implicit operator BeamTeleportAttackGameData(BeamTeleportAttackGameDataReference reference)
        {
            // Converting a null reference variable throws, because Data is read from it; otherwise
            // the conversion may load the object on first use.
            return reference.Data;
        }

        public override void AssignReference()
        {
            base.AssignReference();

            // The as cast maps both an unknown ID and an object of another type to null.
            m_data = ResourceManager.GetGameDataObject(ID) as BeamTeleportAttackGameData;
            if (m_data == null)
            {
                m_data = BeamTeleportAttackGameData.Empty;
                // The ID is reset to Guid.Empty only at runtime; outside play mode the stored ID
                // is kept.
                if (Application.isPlaying)
                {
                    ID = Guid.Empty;
                }
            }
        }

        public AttackBaseComponent AttackBaseComponent
        {
            get
            {
                if (m_data != null)
                {
                    // This component comes from the inherited part of the loaded object. After
                    // AssignReference, m_data is at least the Empty instance, so the second read
                    // below never sees null.
                    return m_data.AttackBaseComponent;
                }

                AssignReference();

                return m_data.AttackBaseComponent;
            }
        }

        public BeamTeleportAttackComponent BeamTeleportAttackComponent
        {
            get
            {
                if (m_data != null)
                {
                    return m_data.BeamTeleportAttackComponent;
                }

                AssignReference();

                return m_data.BeamTeleportAttackComponent;
            }
        }

        public TeleportAttackComponent TeleportAttackComponent
        {
            get
            {
                if (m_data != null)
                {
                    return m_data.TeleportAttackComponent;
                }

                AssignReference();

                return m_data.TeleportAttackComponent;
            }
        }

        public bool HitWithPrimaryAttack
        {
            get { return this.BeamTeleportAttackComponent.HitWithPrimaryAttack; }
        }

        public bool HitWithSecondaryAttack
        {
            get { return this.BeamTeleportAttackComponent.HitWithSecondaryAttack; }
        }

        public bool HitTargetWithPrimaryAttack
        {
            get { return this.BeamTeleportAttackComponent.HitTargetWithPrimaryAttack; }
        }

        public bool HitTargetWithSecondaryAttack
        {
            get { return this.BeamTeleportAttackComponent.HitTargetWithSecondaryAttack; }
        }
    }
}
