/*
 * Holds movement tuning for a game data object, read from one JSON object by Parse: collision
 * radius, acceleration, run and walk speeds with challenge overrides, flight, jump type, rotation
 * rates and slog flags. Parse walks the tokens until the object's closing brace and assigns each
 * property it recognises. The private setters leave Parse as the only writer in this class. Empty
 * hands out one lazily built shared instance, and its values come from the base InitEmptyComponent
 * because this class does not override it.
 */
using Newtonsoft.Json;
using Onyx;
using System;

namespace Game.GameData
{
	public class MoverComponent : GameDataComponent
	{
		public MoverComponent()
		{

		}

		/// <summary>
		/// Created on first access and then reused, so every caller gets the same object.
		/// </summary>
		public static MoverComponent Empty
		{
			get
			{
				if( s_empty == null )
				{
					s_empty = new MoverComponent();
					// Runs only on the first access; later calls skip the block because s_empty is
					// no longer null.
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}

		public float Radius
		{
			get;
			private set;
		}

		public float Acceleration
		{
			get;
			private set;
		}

		public float AnimationRunSpeed
		{
			get;
			private set;
		}

		public float AnimationWalkSpeed
		{
			get;
			private set;
		}

		public float RunSpeed
		{
			get;
			private set;
		}

		public float WalkSpeed
		{
			get;
			private set;
		}

		public float RunSpeedChallengeOverride
		{
			get;
			private set;
		}

		public float WalkSpeedChallengeOverride
		{
			get;
			private set;
		}

		public bool ClipThroughObstacles
		{
			get;
			private set;
		}

		public bool CanFly
		{
			get;
			private set;
		}

		public JumpType CanJump
		{
			get;
			private set;
		}

		public bool OverrideDefaultRotationRates
		{
			get;
			private set;
		}

		public float StationaryInCombatRotationRate
		{
			get;
			private set;
		}

		public float StationaryOutOfCombatRotationRate
		{
			get;
			private set;
		}

		public float MovingRotationRate
		{
			get;
			private set;
		}

		public float MovingSubtleRotationRate
		{
			get;
			private set;
		}

		public float MovingSubtleRotationThreshold
		{
			get;
			private set;
		}

		public bool SlogForceWalk
		{
			get;
			private set;
		}

		public bool SlogVFX
		{
			get;
			private set;
		}



		public override void Parse( JsonTextReader jsonReader )
		{
			// Read advances one token at a time and returns false at the end of input, which ends
			// the loop without reaching the EndObject return.
			while( jsonReader.Read() )
			{
				if( jsonReader.TokenType == JsonToken.PropertyName )
				{
					// For a PropertyName token, Value holds the key. String.Equals compares
					// case-sensitively, so a key with different casing matches no branch and sets
					// nothing.
					String propertyName = jsonReader.Value as String;
					if( propertyName.Equals( "Radius" ) )
					{
						// ReadAsDecimal moves to the value and returns decimal?. The cast to float
						// throws if the value is JSON null, and digits past float precision are
						// dropped, e.g. 0.123456789 becomes about 0.1234568.
						this.Radius = (float)jsonReader.ReadAsDecimal();
					}
					else if( propertyName.Equals( "Acceleration" ) )
					{
						this.Acceleration = (float)jsonReader.ReadAsDecimal();
					}
					else if( propertyName.Equals( "AnimationRunSpeed" ) )
					{
						this.AnimationRunSpeed = (float)jsonReader.ReadAsDecimal();
					}
					else if( propertyName.Equals( "AnimationWalkSpeed" ) )
					{
						this.AnimationWalkSpeed = (float)jsonReader.ReadAsDecimal();
					}
					else if( propertyName.Equals( "RunSpeed" ) )
					{
						this.RunSpeed = (float)jsonReader.ReadAsDecimal();
					}
					else if( propertyName.Equals( "WalkSpeed" ) )
					{
						this.WalkSpeed = (float)jsonReader.ReadAsDecimal();
					}
					else if( propertyName.Equals( "RunSpeedChallengeOverride" ) )
					{
						this.RunSpeedChallengeOverride = (float)jsonReader.ReadAsDecimal();
					}
					else if( propertyName.Equals( "WalkSpeedChallengeOverride" ) )
					{
						this.WalkSpeedChallengeOverride = (float)jsonReader.ReadAsDecimal();
					}
					else if( propertyName.Equals( "ClipThroughObstacles" ) )
					{
						// ReadAsString turns the value token into text. bool.Parse accepts true or
						// false in any letter case and throws FormatException for any other text.
						this.ClipThroughObstacles = bool.Parse( jsonReader.ReadAsString() );
					}
					else if( propertyName.Equals( "CanFly" ) )
					{
						this.CanFly = bool.Parse( jsonReader.ReadAsString() );
					}
					else if( propertyName.Equals( "CanJump" ) )
					{
						// Enum.Parse matches the text to a JumpType member name, case-sensitively
						// by default, and throws ArgumentException for a name that does not exist.
						this.CanJump = (JumpType)Enum.Parse( typeof( JumpType ), jsonReader.ReadAsString() );
					}
					else if( propertyName.Equals( "OverrideDefaultRotationRates" ) )
					{
						this.OverrideDefaultRotationRates = bool.Parse( jsonReader.ReadAsString() );
					}
					else if( propertyName.Equals( "StationaryInCombatRotationRate" ) )
					{
						this.StationaryInCombatRotationRate = (float)jsonReader.ReadAsDecimal();
					}
					else if( propertyName.Equals( "StationaryOutOfCombatRotationRate" ) )
					{
						this.StationaryOutOfCombatRotationRate = (float)jsonReader.ReadAsDecimal();
					}
					else if( propertyName.Equals( "MovingRotationRate" ) )
					{
						this.MovingRotationRate = (float)jsonReader.ReadAsDecimal();
					}
					else if( propertyName.Equals( "MovingSubtleRotationRate" ) )
					{
						this.MovingSubtleRotationRate = (float)jsonReader.ReadAsDecimal();
					}
					else if( propertyName.Equals( "MovingSubtleRotationThreshold" ) )
					{
						this.MovingSubtleRotationThreshold = (float)jsonReader.ReadAsDecimal();
					}
					else if( propertyName.Equals( "SlogForceWalk" ) )
					{
						this.SlogForceWalk = bool.Parse( jsonReader.ReadAsString() );
					}
					else if( propertyName.Equals( "SlogVFX" ) )
					{
						this.SlogVFX = bool.Parse( jsonReader.ReadAsString() );
					}
				}
				else if( jsonReader.TokenType == JsonToken.EndObject )
				{
					// The first EndObject this loop sees ends parsing. Every branch above reads
					// one value token, so none of them steps into a nested object before this
					// check.
					return;  //We're good
				}
			}
		}

		/// <summary>
		/// Backing field for Empty; it stays null until the first access.
		/// </summary>
		static MoverComponent s_empty;
	}
}
