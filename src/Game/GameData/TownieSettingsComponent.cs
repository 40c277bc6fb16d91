/*
 * Holds a fixed set of floating-point distances, angles, times and probabilities plus on/off flags
 * for townie behaviour, all filled from one JSON object. Parse walks the reader's tokens, matches
 * each property name against the known keys and writes the value into the matching property,
 * stopping at the object's closing brace. Empty hands out one shared instance built on first
 * access. The properties have private setters, so only code in this class, which here means Parse,
 * ever writes them.
 */
using System;
using Onyx;
using Newtonsoft.Json;

namespace Game.GameData
{
    public class TownieSettingsComponent : GameDataComponent
    {
        // Constructor
        public TownieSettingsComponent() : base()
        {
        }

        /// <summary>
        /// Gets an empty component of this type
        /// </summary>
        public static TownieSettingsComponent Empty
        {
            // Builds the shared instance on the first read and returns that same object on every
            // later read, so all callers of Empty get one reference.
            get
            {
                if (s_empty == null)
                {
                    s_empty = new TownieSettingsComponent();
                    // InitEmptyComponent runs once, right after construction and before the
                    // instance is returned; this class does not override it, so the base version
                    // applies.
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }
        /// <summary>
        /// Stays null until Empty is first read.
        /// </summary>
        private static TownieSettingsComponent s_empty;

        public float WaypointSearchRadius { get; private set; }
        public float GuardSearchRadius { get; private set; }
        public float MinWaypointDistanceToCombat { get; private set; }
        public float MinGuardDistanceFromCombat { get; private set; }
        public float MinFleeAngle { get; private set; }
        public float MinFleeAngleBackup { get; private set; }
        public float RequestHelpFrequency { get; private set; }
        public bool CowerRequestHelpImmediately { get; private set; }
        public bool WaypointRequestHelpImmediately { get; private set; }
        public bool WaypointRequestHelpIntermittently { get; private set; }
        public bool WaypointRequestHelpOnArrival { get; private set; }
        public bool GuardRequestHelpImmediately { get; private set; }
        public bool GuardRequestHelpIntermittently { get; private set; }
        public bool GuardRequestHelpOnArrival { get; private set; }
        /// <summary>
        /// Parse stores whatever number the data holds; nothing here keeps these probabilities
        /// between 0 and 1 or makes them add up to any total.
        /// </summary>
        public float RandomCowerProbability { get; private set; }
        public float RandomFleeToWaypointProbability { get; private set; }
        public float RandomFleeToGuardProbability { get; private set; }
        public float MaxCowerDistanceToConsiderFleeing { get; private set; }
        public float MinCowerDistanceToBeAbleToFlee { get; private set; }
        public float MinCowerTime { get; private set; }
        public float CowerInCombatDuration { get; private set; }

        /// <summary>
        /// Consumes tokens up to and including the first EndObject it meets, so the reader should
        /// sit at or just inside this component's object when called.
        /// </summary>
        public override void Parse(JsonTextReader jsonReader)
        {

            // Read returns false at end of input, which also ends the method; any key not yet seen
            // keeps its default of 0 or false.
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    // The value of a PropertyName token is the key text; the chain below compares
                    // it case-sensitively, and a key that matches none changes no property.
                    string s = jsonReader.Value as string;

                    if (s.Equals("WaypointSearchRadius"))
                    {
                        // ReadAsDecimal moves to the value and returns a nullable decimal; .Value
                        // throws if the JSON holds null, and the cast narrows to float, e.g. 12.5
                        // stays 12.5f while 0.1 becomes the nearest float.
                        this.WaypointSearchRadius = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (s.Equals("GuardSearchRadius"))
                    {
                        this.GuardSearchRadius = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (s.Equals("MinWaypointDistanceToCombat"))
                    {
                        this.MinWaypointDistanceToCombat = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (s.Equals("MinGuardDistanceFromCombat"))
                    {
                        this.MinGuardDistanceFromCombat = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (s.Equals("MinFleeAngle"))
                    {
                        this.MinFleeAngle = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (s.Equals("MinFleeAngleBackup"))
                    {
                        this.MinFleeAngleBackup = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (s.Equals("RequestHelpFrequency"))
                    {
                        this.RequestHelpFrequency = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (s.Equals("CowerRequestHelpImmediately"))
                    {
                        // Flags are read as text and handed to Boolean.Parse, which accepts true
                        // or false in any letter case and throws FormatException on other text.
                        this.CowerRequestHelpImmediately = System.Boolean.Parse(jsonReader.ReadAsString());
                    }
                    else if (s.Equals("WaypointRequestHelpImmediately"))
                    {
                        this.WaypointRequestHelpImmediately = System.Boolean.Parse(jsonReader.ReadAsString());
                    }
                    else if (s.Equals("WaypointRequestHelpIntermittently"))
                    {
                        this.WaypointRequestHelpIntermittently = System.Boolean.Parse(jsonReader.ReadAsString());
                    }
                    else if (s.Equals("WaypointRequestHelpOnArrival"))
                    {
                        this.WaypointRequestHelpOnArrival = System.Boolean.Parse(jsonReader.ReadAsString());
                    }
                    else if (s.Equals("GuardRequestHelpImmediately"))
                    {
                        this.GuardRequestHelpImmediately = System.Boolean.Parse(jsonReader.ReadAsString());
                    }
                    else if (s.Equals("GuardRequestHelpIntermittently"))
                    {
                        this.GuardRequestHelpIntermittently = System.Boolean.Parse(jsonReader.ReadAsString());
                    }
                    else if (s.Equals("GuardRequestHelpOnArrival"))
                    {
                        this.GuardRequestHelpOnArrival = System.Boolean.Parse(jsonReader.ReadAsString());
                    }
                    else if (s.Equals("RandomCowerProbability"))
                    {
                        this.RandomCowerProbability = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (s.Equals("RandomFleeToWaypointProbability"))
                    {
                        this.RandomFleeToWaypointProbability = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (s.Equals("RandomFleeToGuardProbability"))
                    {
                        this.RandomFleeToGuardProbability = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (s.Equals("MaxCowerDistanceToConsiderFleeing"))
                    {
                        this.MaxCowerDistanceToConsiderFleeing = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (s.Equals("MinCowerDistanceToBeAbleToFlee"))
                    {
                        this.MinCowerDistanceToBeAbleToFlee = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (s.Equals("MinCowerTime"))
                    {
                        this.MinCowerTime = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (s.Equals("CowerInCombatDuration"))
                    {
                        this.CowerInCombatDuration = (float)jsonReader.ReadAsDecimal().Value;
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    // Returning here leaves the reader on this object's closing brace for the
                    // caller.
                    return;
                }
            }
        }
    }
}
