using System;
using System.Collections.Generic;
using System.Linq;
using Onyx;
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace Game.GameData
{
    #region GRASS_AIPlayAnimationComponent.cs


    /// <summary>
    /// This component triggers play animation while under AI control
	/// </summary>
    public class AIPlayAnimationComponent : GameDataComponent
    {

        private static AIPlayAnimationComponent s_empty;
        public static AIPlayAnimationComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new AIPlayAnimationComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }

        #region Public Properties

        /// <summary>
        /// type of animation to play
        /// </summary>
        public AnimationType AnimationType { get; private set; }

        /// <summary>
        /// variation value to pass to the animation call
        /// </summary>
        public int Variation { get; private set; }

        /// <summary>
        /// flag to indicate animation should loop or not
        /// </summary>
        public bool Loop { get; private set; }

        #endregion
        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string valueAsString = jsonReader.Value as string;
                    if (valueAsString.Equals("AnimationType"))
                    {
                        this.AnimationType = (AnimationType)Enum.Parse(typeof(AnimationType), jsonReader.ReadAsString());
                    }
                    else if (valueAsString.Equals("Variation"))
                    {
                        this.Variation = jsonReader.ReadAsInt32().Value;
                    }
                    else if (valueAsString.Equals("Loop"))
                    {
                        this.Loop = bool.Parse(jsonReader.ReadAsString());
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }
        
    }
    #endregion

    #region GRASS_AIPlayReactionComponent.cs


    /// <summary>
    /// This component triggers playing a reaction while under AI control
    /// </summary>
    public class AIPlayReactionComponent : GameDataComponent
    {

        private static AIPlayReactionComponent s_empty;
        public static AIPlayReactionComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new AIPlayReactionComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }

        #region Public Properties

        /// <summary>
        /// Type of reaction to play
        /// </summary>
        public ReactionType ReactionType { get; private set; }

        /// <summary>
        /// Flag indicating the reaction should only play once (per mind) and afterwards returns instantly successful
        /// </summary>
        public bool PlayOnce { get; private set; }

        #endregion

        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string valueAsString = jsonReader.Value as string;
                    if (valueAsString.Equals("ReactionType"))
                    {
                        this.ReactionType = (ReactionType)Enum.Parse(typeof(ReactionType), jsonReader.ReadAsString());
                    }
                    else if (valueAsString.Equals("PlayOnce"))
                    {
                        this.PlayOnce = bool.Parse(jsonReader.ReadAsString());
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }
    }
    #endregion

    #region GRASS_AIPopBehaviorComponent.cs


    /// <summary>
    /// This component will pop the current pushed behavior and pass the behavior's return value to the parent behavior/action
	/// </summary>
    public class AIPopBehaviorComponent : GameDataComponent
    {

        private static AIPopBehaviorComponent s_empty;
        public static AIPopBehaviorComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new AIPopBehaviorComponent();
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
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }
    }
    #endregion

    #region GRASS_AIPursueComponent.cs


    /// <summary>
    /// This component will trigger out of combat, aggressive actions (such as pursue behaviors) when the object is out of combat and within a given trigger distance and resolve when out of the given tether range.
	/// </summary>
    public class AIPursueComponent : GameDataComponent
    {

        private static AIPursueComponent s_empty;
        public static AIPursueComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new AIPursueComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }

        #region Public Properties

        /// <summary>
        /// Max distance we should initiate pursue behavior
        /// </summary>
        public float TriggerDistance { get; private set; }

        /// <summary>
        /// Max distance we should pursue 
        /// </summary>
        public float TetherDistance { get; private set; }

        #endregion
        
        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string valueAsString = jsonReader.Value as string;
                    if (valueAsString.Equals("TriggerDistance"))
                    {
                        this.TriggerDistance = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (valueAsString.Equals("TetherDistance"))
                    {
                        this.TetherDistance = (float)jsonReader.ReadAsDecimal().Value;
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }
        
    }
    #endregion

    #region GRASS_AIPushBehaviorComponent.cs


    /// <summary>
    /// This component will push the specified behavior onto the current behavior stack, replacing the current AI behavior, and manages the behavior's lifecycle.
    /// </summary>
    public class AIPushBehaviorComponent : GameDataComponent
    {

        private static AIPushBehaviorComponent s_empty;
        public static AIPushBehaviorComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new AIPushBehaviorComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }

        #region Public Properties

        /// <summary>
        /// Behavior type to push with this instance
        /// </summary>
        public Guid Behavior { get; private set; }
 
        /// <summary>
        /// flag indicating we should pass a target object as part of the pushed behavior context
        /// </summary>
        public bool PassTargetObject { get; private set; }
       
        /// <summary>
        /// flag indicating we should pass a target position as part of the pushed behavior context
        /// </summary>
        public bool PassTargetPosition { get; private set; }
       
        /// <summary>
        /// flag indicating we should pass the existing action as part of the pushed behavior context
        /// </summary>
        public bool PassCurrentAction { get; private set; }
       
        /// <summary>
        /// flag indicating the pushed behavior should replace the current behavior (vs pushing on top)
        /// </summary>
        public bool ReplaceCurrentBehavior { get; private set; }

        #endregion
        
        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string valueAsString = jsonReader.Value as string;
                    if (valueAsString.Equals("Behavior"))
                    {
                        this.Behavior = new Guid(jsonReader.ReadAsString());
                    }
                    else if (valueAsString.Equals("PassTargetObject"))
                    {
                        this.PassTargetObject = bool.Parse(jsonReader.ReadAsString());
                    }
                    else if (valueAsString.Equals("PassTargetPosition"))
                    {
                        this.PassTargetPosition = bool.Parse(jsonReader.ReadAsString());
                    }
                    else if (valueAsString.Equals("PassCurrentAction"))
                    {
                        this.PassCurrentAction = bool.Parse(jsonReader.ReadAsString());
                    }
                    else if (valueAsString.Equals("ReplaceCurrentBehavior"))
                    {
                        this.ReplaceCurrentBehavior = bool.Parse(jsonReader.ReadAsString());
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }
    }
    #endregion

    #region GRASS_AIPushedBackComponent.cs
    ///<summary>
    /// This component will trigger AI effects when a character's world path is pushed back
    ///</summary>
    public class AIPushedBackComponent : GameDataComponent
    {

        private static AIPushedBackComponent s_empty;
        public static AIPushedBackComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new AIPushedBackComponent();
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
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }
    }
    #endregion

    #region GRASS_AIQueuedActionComponent.cs


    /// <summary>
    /// Adding this component to a character will signal the AI module to start processing the currently queued action.
	/// <para> This is primarily used as the exit transition for the ready state, so that the AI module can be allowed to process the selected action.  By setting the exit transition to the _DefaultDoAction state, the AI module would skip asking the unit what action it would like to perform.</para>
	/// </summary>
    public class AIQueuedActionComponent : GameDataComponent
    {

        private static AIQueuedActionComponent s_empty;
        public static AIQueuedActionComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new AIQueuedActionComponent();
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
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }
    }
    #endregion

    #region GRASS_AIReloadWeaponComponent.cs


    /// <summary>
    /// When added to an entity, this component will trigger reloading the entity's equipped weapon.
    /// </summary>
    public class AIReloadWeaponComponent : GameDataComponent
    {

        private static AIReloadWeaponComponent s_empty;
        public static AIReloadWeaponComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new AIReloadWeaponComponent();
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
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }
    }
    #endregion

    #region GRASS_AIScriptComponent.cs


    /// <summary>
    /// This component will execute a custom script at the right location in the AI module's state machine.  The "rules" of AI are handled on a per object level by this script.  It is the entirety of the AI Module.  This component is deprecated.
    /// </summary>
    public class AIScriptComponent : GameDataComponent
    {

        private static AIScriptComponent s_empty;
        public static AIScriptComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new AIScriptComponent();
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
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }
    }
    #endregion

    #region GRASS_AISelectActionComponent.cs


    /// <summary>
    /// Adding this component to a character will signal the AI module that the character is ready to handle a "select action" event.  This event triggers evaluating all abilities in the entity's gameplan, and select an action to execute.
    /// </summary>
    public class AISelectActionComponent : GameDataComponent
    {

        private static AISelectActionComponent s_empty;
        public static AISelectActionComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new AISelectActionComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }

        #region Public Properties

        /// <summary>
        /// Flag indicating the primary attack timer should be reset
        /// </summary>
        public bool ReevaluatePrimaryAttack { get; private set; }

        #endregion
        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string valueAsString = jsonReader.Value as string;
                    if (valueAsString.Equals("ReevaluatePrimaryAttack"))
                    {
                        this.ReevaluatePrimaryAttack = bool.Parse(jsonReader.ReadAsString());
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }
    }
    #endregion

    #region GRASS_AISettingsComponent.cs


    /// <summary>
    /// This component contains the global settings for the AI module.  There should only be one instance of this component, located in the AI Asset.
    /// </summary>
    public class AISettingsComponent : GameDataComponent
    {

        private static AISettingsComponent s_empty;
        public static AISettingsComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new AISettingsComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }

        #region Public Properties

        /// <summary>
        /// Max distance to search for valid targets
        /// </summary>
        public float MaxTargetingSearchDistance { get; private set; }

        /// <summary>
        /// Distance offset in AI Request Help
        /// </summary>
        public float RequestHelpOriginArrivalRadius { get; private set; }
       
        /// <summary>
        /// AI helpers add to their origin arrival radius based on the shout range path percent remaining. This is a scalar value to the path calculation.
        /// </summary>
        public float RequestHelpShoutRangePathingScalar { get; private set; }

        /// <summary>
        /// The time in seconds between each additional shout when AIs request help
        /// </summary>
        public float RequestHelpShoutInterval { get; private set; }

        /// <summary>
        /// The distance around an AI that means they are considered near combat
        /// </summary>
        public float PartyMemberIsNearCombatDistance { get; private set; }
       
        /// <summary>
        /// How long it takes to move between the start position and the expected position when fast forwarding out of combat
        /// </summary>
        public float AIScheduleFastForwardPositionInterpolationTime { get; private set; }
       
        /// <summary>
        /// How fast AIs move when interpolating to their position at the end of fast forwarding out of combat
        /// </summary>
        public float AIScheduleFastForwardPositionMovementSpeed { get; private set; }
       
        /// <summary>
        /// What distance to search for targets when determining if an action should auto attack when selecting primary attack (Defend Self)
        /// </summary>
        public float DefendSelfAutoAttackSearchDistance { get; private set; }
        
        /// <summary>
        /// What distance to search for targets when determining if an action should auto attack when selecting primary attack (Defensive)
        /// </summary>
        public float DefensiveAutoAttackSearchDistance { get; private set; }
        
        /// <summary>
        /// What distance to search for targets when determining if an action should auto attack when selecting primary attack (Aggressive)
        /// </summary>
        public float AggressiveAutoAttackSearchDistance { get; private set; }
        
        /// <summary>
        /// If the AI doing the targeting has a previous target within this distance from the max range of the ability being evaluated (and meeting all other requirements), we will use it rather then the ability's specified "normal" target.
        /// </summary>
        public float DecisionTreeTargetingPreviousTargetDistanceThreshold { get; private set; }
        
        /// <summary>
        /// This is the default combat tick interval.  Each time the preferred action is changed remove all time from all the action caches, and adds the below interval time in its place.  This prevents us from trying to spam combat. *IMPORTANT NOTE* If certain abilities bypass the evaluation, and you makes it so you can spam them, you would not see any reset in intervals.
        /// </summary>
        public float ActionReevaluationInterval { get; private set; }
       
        /// <summary>
        /// This is a magical value that determines how long after the end of combat we wait to try to move back home.
        /// </summary>
        public float RetreatOutOfCombatTime { get; private set; }
        
        /// <summary>
        /// How long we should try to use our primary attack before reevaluating our primary attack action
        /// </summary>
        public float PrimaryAttackReevaluationInterval { get; private set; }
        
        /// <summary>
        /// This is an attempt to make sure AIs don't get stuck on stuff. If an object with a Mover fails to make progress along a path for this amount, the path will recalculate
        /// </summary>
        public float MinimumMoverRadius { get; private set; }
       
        /// <summary>
        /// AIs have a random delay between their frames for party formation movement in number of frames
        /// </summary>
        public int PartyFormationStartMovementMaxFrameDelay { get; private set; }
       
        /// <summary>
        /// AIs have a random delay between their frames for party formation movement in amount of time
        /// </summary>
        public float PartyFormationStartMovementFrameTime { get; private set; }
       
        /// <summary>
        /// When calculating when an AI should try to move opposite from a blocked path, this is the distance difference threshold that is required between the ending position of a symmetric path.
        /// </summary>
        public float PathingBlockedDistanceDifferenceThreshold { get; private set; }
       
        /// <summary>
        /// The speed at which a Character rotates to face their target without actually moving (and while in an Ability - no effect out of Ability)
        /// </summary>
        public float StationaryInCombatRotationRate { get; private set; }
       
        /// <summary>
        /// The speed at which a Character rotates to face their target without actually moving (and while out of an Ability - no effect while in an Ability)
        /// </summary>
        public float StationaryOutOfCombatRotationRate { get; private set; }
       
        /// <summary>
        /// The speed at which a Character rotates to face their target while moving
        /// </summary>
        public float MovingRotationRate { get; private set; }
       
        /// <summary>
        /// The speed at which a Character rotates to face their returning facing angle without actually moving (in and out of combat)
        /// </summary>
        public float MovingSubtleRotationRate { get; private set; }
       
        /// <summary>
        /// When a Character is moving and searching, if the difference between their current facing angle and returning facing angle is over this amount, we will trigger Subtle Rotation
        /// </summary>
        public float MovingSubtleRotationThreshold { get; private set; }
       
        /// <summary>
        /// How far in front of the owner an off mesh area is searched for
        /// </summary>
        public float OffMeshAreaMaxForwardDistance { get; private set; }
        
        /// <summary>
        /// How far off of the forward ray to the destination an off mesh area is searched for
        /// </summary>
        public float OffMeshAreaMaxHorizontalDistance { get; private set; }
        
        /// <summary>
        /// How far off of the target position an off mesh area is searched for
        /// </summary>
        public float OffMeshAreaMaxDestinationOffset { get; private set; }
        
        /// <summary>
        /// The times for hops and jumps in seconds
        /// </summary>
        public List<float> JumpTravelTimes { get; set; }
        
        /// <summary>
        /// When an AI is locked into combat, if they are blocking a closed door, how long they should wait before forcing the door open. The idea is if something else opens the door before they force it open, they shouldn't just bash through the door and close it.
        /// </summary>
        public float BlockingDoorMaxWaitDuration { get; private set; }
       
        /// <summary>
        /// When opening doors, how long should the force open delay be. Prefer folks be nice and close doors in general. This amount should be small if we ever hope AI could be doorbusting.
        /// </summary>
        public float AutomaticDoorCloseTime { get; private set; }
        
        /// <summary>
        /// How long an object that has moved out of combat range searches before the character tries to retreat back to his pathing origin.
        /// </summary>
        public float SearchTetherTime { get; private set; }
        
        /// <summary>
        /// NPCs will try to retreat away from thing that are attacking them, if they are closer than this minimum
        /// </summary>
        public float KiteTargetNearMinimumDistance { get; private set; }
        
        /// <summary>
        /// NPCs will try to retreat away from thing that are attacking them, if they are farther than this minimum
        /// </summary>
        public float KiteTargetFarMinimumDistance { get; private set; }
        
        /// <summary>
        /// After which this duration has passed, the AI has been on the run for too long and will turn around
        /// </summary>
        public float KiteTargetIgnoreDuration { get; private set; }
        
        /// <summary>
        /// AIs will try to increase their distance from their target if the target is within (or exactly at) this minimum distance
        /// </summary>
        public float RetreatMinimumDistance { get; private set; }
        
        /// <summary>
        /// How long threat data lasts
        /// </summary>
        public float ThreatTrackingDuration { get; private set; }
        
        /// <summary>
        /// How much each target level above the NPC's level affects the threat modifier
        /// </summary>
        public float LevelThreatModifier { get; private set; }
        
        /// <summary>
        /// How much each point of damage taken affects the threat modifier
        /// </summary>
        public float DamageThreatModifier { get; private set; }
        
        /// <summary>
        /// How much each meter from the melee distance a target is outside of the affects the threat modifier
        /// </summary>
        public float RangeThreatModifier { get; private set; }
        
        /// <summary>
        /// NPCs will not switch from targeting their current target unless the next most threaten thing is a target is at least this much more threatening
        /// </summary>
        public float PreviousTargetThreatThreshold { get; private set; }
        
        /// <summary>
        /// Starting in combat, how long will an AI will wait before scanning for new targets
        /// </summary>
        public float TargetScanMinimumCombatDelay { get; private set; }
        
        /// <summary>
        /// Starting in combat, the maximum time an AI will wait before scanning for new targets   
        /// </summary>
        public float TargetScanMaximumCombatDelay { get; private set; }
        
        /// <summary>
        /// If this hold action modifier is not specified, how long it should hold by default?
        /// </summary>
        public float DefaultHoldTime { get; private set; }
        
        /// <summary>
        /// How far out we should stop before our final destination when using attack moves
        /// </summary>
        public float MovingBufferDistance { get; private set; }
        
        /// <summary>
        /// How close AI need to be to their move target during combat to adopt their masters speed (in slowed situations)
        /// </summary>
        public float CombatMoveSpeedMatchDistance { get; private set; }
        
        /// <summary>
        /// When set >= 0, AIs with a VisibilityStateComponent that are Invisible will idle for the desired time then pathfind back to their origin when they are not in combat.
        /// </summary>
        public float InvisibleWaitTime { get; private set; }
        #endregion

        #region ALWAYS_EXECUTE_AFTER_PARSE
        public float KiteTargetNearMinimumDistanceSq { get { return this.KiteTargetNearMinimumDistance * this.KiteTargetNearMinimumDistance; } }
        public float KiteTargetFarMinimumDistanceSq { get { return this.KiteTargetFarMinimumDistance * this.KiteTargetFarMinimumDistance; } }
        public float RetreatMinimumDistanceSq { get { return this.RetreatMinimumDistance * this.RetreatMinimumDistance; } }
        #endregion
        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string valueAsString = jsonReader.Value as string;
                    if (valueAsString.Equals("MaxTargetingSearchDistance"))
                    {
                        this.MaxTargetingSearchDistance = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (valueAsString.Equals("RequestHelpOriginArrivalRadius"))
                    {
                        this.RequestHelpOriginArrivalRadius = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (valueAsString.Equals("RequestHelpShoutRangePathingScalar"))
                    {
                        this.RequestHelpShoutRangePathingScalar = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (valueAsString.Equals("RequestHelpShoutInterval"))
                    {
                        this.RequestHelpShoutInterval = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (valueAsString.Equals("PartyMemberIsNearCombatDistance"))
                    {
                        this.PartyMemberIsNearCombatDistance = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (valueAsString.Equals("AIScheduleFastForwardPositionInterpolationTime"))
                    {
                        this.AIScheduleFastForwardPositionInterpolationTime = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (valueAsString.Equals("AIScheduleFastForwardPositionMovementSpeed"))
                    {
                        this.AIScheduleFastForwardPositionMovementSpeed = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (valueAsString.Equals("DefendSelfAutoAttackSearchDistance"))
                    {
                        this.DefendSelfAutoAttackSearchDistance = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (valueAsString.Equals("DefensiveAutoAttackSearchDistance"))
                    {
                        this.DefensiveAutoAttackSearchDistance = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (valueAsString.Equals("AggressiveAutoAttackSearchDistance"))
                    {
                        this.AggressiveAutoAttackSearchDistance = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (valueAsString.Equals("DecisionTreeTargetingPreviousTargetDistanceThreshold"))
                    {
                        this.DecisionTreeTargetingPreviousTargetDistanceThreshold = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (valueAsString.Equals("ActionReevaluationInterval"))
                    {
                        this.ActionReevaluationInterval = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (valueAsString.Equals("RetreatOutOfCombatTime"))
                    {
                        this.RetreatOutOfCombatTime = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (valueAsString.Equals("PrimaryAttackReevaluationInterval"))
                    {
                        this.PrimaryAttackReevaluationInterval = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (valueAsString.Equals("MinimumMoverRadius"))
                    {
                        this.MinimumMoverRadius = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (valueAsString.Equals("PartyFormationStartMovementMaxFrameDelay"))
                    {
                        this.PartyFormationStartMovementMaxFrameDelay = jsonReader.ReadAsInt32().Value;
                    }
                    else if (valueAsString.Equals("PartyFormationStartMovementFrameTime"))
                    {
                        this.PartyFormationStartMovementFrameTime = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (valueAsString.Equals("PathingBlockedDistanceDifferenceThreshold"))
                    {
                        this.PathingBlockedDistanceDifferenceThreshold = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (valueAsString.Equals("StationaryInCombatRotationRate"))
                    {
                        this.StationaryInCombatRotationRate = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (valueAsString.Equals("StationaryOutOfCombatRotationRate"))
                    {
                        this.StationaryOutOfCombatRotationRate = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (valueAsString.Equals("MovingRotationRate"))
                    {
                        this.MovingRotationRate = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (valueAsString.Equals("MovingSubtleRotationRate"))
                    {
                        this.MovingSubtleRotationRate = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (valueAsString.Equals("MovingSubtleRotationThreshold"))
                    {
                        this.MovingSubtleRotationThreshold = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (valueAsString.Equals("OffMeshAreaMaxForwardDistance"))
                    {
                        this.OffMeshAreaMaxForwardDistance = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (valueAsString.Equals("OffMeshAreaMaxHorizontalDistance"))
                    {
                        this.OffMeshAreaMaxHorizontalDistance = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (valueAsString.Equals("OffMeshAreaMaxDestinationOffset"))
                    {
                        this.OffMeshAreaMaxDestinationOffset = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (valueAsString.Equals("JumpTravelTimes"))
                    {
                        this.JumpTravelTimes = GameDataObject.ParseFloatArray(jsonReader);
                    }
                    else if (valueAsString.Equals("BlockingDoorMaxWaitDuration"))
                    {
                        this.BlockingDoorMaxWaitDuration = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (valueAsString.Equals("AutomaticDoorCloseTime"))
                    {
                        this.AutomaticDoorCloseTime = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (valueAsString.Equals("SearchTetherTime"))
                    {
                        this.SearchTetherTime = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (valueAsString.Equals("KiteTargetNearMinimumDistance"))
                    {
                        this.KiteTargetNearMinimumDistance = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (valueAsString.Equals("KiteTargetFarMinimumDistance"))
                    {
                        this.KiteTargetFarMinimumDistance = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (valueAsString.Equals("KiteTargetIgnoreDuration"))
                    {
                        this.KiteTargetIgnoreDuration = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (valueAsString.Equals("RetreatMinimumDistance"))
                    {
                        this.RetreatMinimumDistance = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (valueAsString.Equals("ThreatTrackingDuration"))
                    {
                        this.ThreatTrackingDuration = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (valueAsString.Equals("LevelThreatModifier"))
                    {
                        this.LevelThreatModifier = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (valueAsString.Equals("DamageThreatModifier"))
                    {
                        this.DamageThreatModifier = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (valueAsString.Equals("RangeThreatModifier"))
                    {
                        this.RangeThreatModifier = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (valueAsString.Equals("PreviousTargetThreatThreshold"))
                    {
                        this.PreviousTargetThreatThreshold = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (valueAsString.Equals("TargetScanMinimumCombatDelay"))
                    {
                        this.TargetScanMinimumCombatDelay = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (valueAsString.Equals("TargetScanMaximumCombatDelay"))
                    {
                        this.TargetScanMaximumCombatDelay = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (valueAsString.Equals("DefaultHoldTime"))
                    {
                        this.DefaultHoldTime = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (valueAsString.Equals("MovingBufferDistance"))
                    {
                        this.MovingBufferDistance = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (valueAsString.Equals("CombatMoveSpeedMatchDistance"))
                    {
                        this.CombatMoveSpeedMatchDistance = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (valueAsString.Equals("InvisibleWaitTime"))
                    {
                        this.InvisibleWaitTime = (float)jsonReader.ReadAsDecimal().Value;
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }
    }
    #endregion

    #region GRASS_AIStandUpComponent.cs


    /// <summary>
    /// This component will trigger AI execution when a character stands up from a knockdown or laydown.
    /// </summary>
    public class AIStandUpComponent : GameDataComponent
    {

        private static AIStandUpComponent s_empty;
        public static AIStandUpComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new AIStandUpComponent();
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
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }
    }
    #endregion

    #region GRASS_AIStunnedComponent.cs


    /// <summary>
    /// This component will trigger the character action in the AI module to be interrupted while the character is stunned
    /// </summary>
    public class AIStunnedComponent : GameDataComponent
    {

        private static AIStunnedComponent s_empty;
        public static AIStunnedComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new AIStunnedComponent();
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
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }
    }
    #endregion

    #region GRASS_AISwitchWeaponSetComponent.cs


    /// <summary>
    /// When added to an entity, this component will trigger switching an entity's weapon set.  The entity will pick any valid weapon set other than their currently equipped one.
    /// </summary>
    public class AISwitchWeaponSetComponent : GameDataComponent
    {

        private static AISwitchWeaponSetComponent s_empty;
        public static AISwitchWeaponSetComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new AISwitchWeaponSetComponent();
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
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }
    }
    #endregion

    #region GRASS_AITargetingComponent.cs


    /// <summary>
    /// This component allows an object to target an object in specified situations in a different way then how character targeting is generally handled.  For example an ally ai may target enemies regardless of whether a player has entered the encounter or not and also ignore any line of sight restrictions imposed by the ability being used.
    /// </summary>
    public class AITargetingComponent : GameDataComponent
    {

        private static AITargetingComponent s_empty;
        public static AITargetingComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new AITargetingComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }

        #region Public Properties

        /// <summary>
        /// Filter to apply when testing valid targets
        /// </summary>
        public AutoTargetingType TargetingFilter { get; private set; }
        
        /// <summary>
        /// Flag that indicates whether we should ignore targeting requirements when testing valid targets
        /// </summary>
        public bool IgnoreAbilityTargetingRequirements { get; private set; }
        
        /// <summary>
        /// Flag that indicates whether we should ignore ability prerequisites when testing valid targets
        /// </summary>
        public bool IgnoreAbilityPrerequisites { get; private set; }

        #endregion
        #region ALWAYS_EXECUTE_AFTER_PARSE
        public void OverrideSetTargetingFilter(AutoTargetingType targetingType) { this.TargetingFilter = targetingType; }

        #endregion
        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string valueAsString = jsonReader.Value as string;
                    if (valueAsString.Equals("TargetingFilter"))
                    {
                        this.TargetingFilter = (AutoTargetingType)Enum.Parse(typeof(AutoTargetingType), jsonReader.ReadAsString());
                    }
                    else if (valueAsString.Equals("IgnoreAbilityTargetingRequirements"))
                    {
                        this.IgnoreAbilityTargetingRequirements = bool.Parse(jsonReader.ReadAsString());
                    }
                    else if (valueAsString.Equals("IgnoreAbilityPrerequisites"))
                    {
                        this.IgnoreAbilityPrerequisites = bool.Parse(jsonReader.ReadAsString());
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }
    }
    #endregion
}
