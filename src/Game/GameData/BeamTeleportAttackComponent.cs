namespace Game.GameData
{
    using Newtonsoft.Json;
    using Onyx;
    using Game.GameData;
    using System;

    public class BeamTeleportAttackComponent : GameDataComponent
    {
        /// <summary>
        /// Gets a value indicating whether this instance should teleport if hit with primary attack.
        /// </summary>
        public bool HitWithPrimaryAttack
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets a value indicating whether this instance should teleport if hit with secondary attack.
        /// </summary>
        public bool HitWithSecondaryAttack
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets a value indicating whether this instance should teleport if hit target with primary attack.
        /// </summary>
        public bool HitTargetWithPrimaryAttack
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets a value indicating whether this instance should teleport if hit target with secondary attack.
        /// </summary>
        public bool HitTargetWithSecondaryAttack
        {
            get;
            private set;
        }

        static BeamTeleportAttackComponent s_empty;

        /// <summary>
        /// while there is not base component assigned to a class (e.g. Mage), we can return the empty component.
        /// </summary>
        public static BeamTeleportAttackComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new BeamTeleportAttackComponent();
                    s_empty.InitEmptyComponent();
                }

                return s_empty;
            }
        }


        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    String propertyName = jsonReader.Value as string;

                    if (propertyName.Equals("HitWithPrimaryAttack"))
                    {
                        this.HitWithPrimaryAttack = bool.Parse(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("HitWithSecondaryAttack"))
                    {
                        this.HitWithSecondaryAttack = bool.Parse(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("HitTargetWithPrimaryAttack"))
                    {
                        this.HitTargetWithPrimaryAttack = bool.Parse(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("HitTargetWithSecondaryAttack"))
                    {
                        this.HitTargetWithSecondaryAttack = bool.Parse(jsonReader.ReadAsString());
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    break;
                }
            }
        }
    }
}
