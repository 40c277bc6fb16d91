using System.Collections.Generic;
using Game.GameData;

namespace Game
{
	public class StatusEffectContext
	{
		private static Stack<List<StatusEffectInstance>> s_effectInstanceBufferPool 
			= new Stack<List<StatusEffectInstance>>();

		private static Stack<List<GameData.StatusEffectGameData>> s_effectDataBufferPool 
			= new Stack<List<GameData.StatusEffectGameData>>();

		private static List<StatusEffectInstance> GetEffectInstanceBuffer()
		{
			if ( s_effectInstanceBufferPool.Count <= 0 )
			{
				return new List<StatusEffectInstance>();
			}
			return s_effectInstanceBufferPool.Pop();
		}

		private static void FreeEffectInstanceBuffer( List<StatusEffectInstance> buffer )
		{
			buffer.Clear();
			s_effectInstanceBufferPool.Push( buffer );
		}

		private static List<GameData.StatusEffectGameData> GetEffectDataBuffer()
		{
			if( s_effectDataBufferPool.Count <= 0 )
			{
				return new List<GameData.StatusEffectGameData>();
			}
			return s_effectDataBufferPool.Pop();
		}

		private static void FreeEffectDataBuffer( List<GameData.StatusEffectGameData> buffer )
		{
			buffer.Clear();
			s_effectDataBufferPool.Push( buffer );
		}

		public readonly StatusEffectContext ParentContext;

		private bool m_allSourcesDirty;

		private List<IStatusEffectContextSource> m_dataOwners = new List<IStatusEffectContextSource>();
		private List<IStatusEffectContextSource> m_allSources = new List<IStatusEffectContextSource>();

		/// <summary>
		///  Utility control that prevents Status Effects from modifying calculated stats. Used to aid in debugging. 
		/// </summary>
		public static bool IgnoreStatusEffectStatModification = false;

		public StatusEffectContext()
		{

		}

		public StatusEffectContext( IStatusEffectContextSource dataOwner )
		{
			ParentContext = null;
			AddDataOwner( dataOwner );
		}

		public StatusEffectContext( StatusEffectContext parentContext )
		{
			ParentContext = parentContext;
		}

		public StatusEffectContext( StatusEffectContext parentContext, IStatusEffectContextSource dataOwner )
		{
			ParentContext = parentContext;
			AddDataOwner( dataOwner );
		}

		public StatusEffectContext CreateChild()
		{
			return new StatusEffectContext( this );
		}

		public void AddDataOwner( IStatusEffectContextSource dataOwner )
		{
			m_dataOwners.Add( dataOwner );
			m_allSourcesDirty = true;
		}

		private void TryRebuildAllSourcesList()
		{
			if ( m_allSourcesDirty )
			{
				RebuildAllSourcesList();
			}
		}

		private void RebuildAllSourcesList()
		{
			m_allSources.Clear();
			for ( int i = 0; i < m_dataOwners.Count; ++i )
			{
				m_dataOwners[ i ].GetAllSources( m_allSources );
			}

			m_allSourcesDirty = false;
		}

		#region Stat Calculation

		/// <summary>
		///  Will calculate the value for any Status Effect that exists on an attack. 
		/// </summary>
		public float CalculateStatValueForAttack( StatusEffectType stat, GameDataOrInstance< AttackBase, GameData.AttackBaseGameData > attack, StatBreakdown breakdown = null )
		{
			return (float)CalculateStatValueForAttack( StatusEffectUtility.GetStatusEffectDefaultValue( stat ), stat, attack, new StatusEffectQueryParams(), breakdown );
		}
		
		/// <summary>
		///  Will calculate the value for any Status Effect that exists on an attack.
		/// </summary>
		public AdjustedValue CalculateStatValueForAttack( AdjustedValue value, StatusEffectType stat, GameDataOrInstance< AttackBase, GameData.AttackBaseGameData > attack, StatBreakdown breakdown = null )
		{
			return CalculateStatValueForAttack( value, stat, attack, new StatusEffectQueryParams(), breakdown );
		}
		
		/// <summary>
		///  Utility function for Execution to calculate the value of a stat including per-attack Status Effects.<br/> 
		///  This function should only be used where attacks and bundle references need to be checked (Workers/sides and attacks).<br/> 
		///  Other locations should directly use `CalculateValueForStat` instead.
		/// </summary>
		public float CalculateStatValueForAttack( StatusEffectType stat, GameDataOrInstance< AttackBase, GameData.AttackBaseGameData > attack, StatusEffectQueryParams queryParams, StatBreakdown breakdown = null )
		{
			return (float)CalculateStatValueForAttack( StatusEffectUtility.GetStatusEffectDefaultValue( stat ), stat, attack, queryParams, breakdown );
		}

		/// <summary>
		///  Utility function for Execution to calculate the value of a stat including per-attack Status Effects.<br/> 
		///  This function should only be used where attacks and bundle references need to be checked (Workers/sides and attacks).<br/> 
		///  Other locations should directly use `CalculateValueForStat` instead.
		/// </summary>
		public AdjustedValue CalculateStatValueForAttack( AdjustedValue value, StatusEffectType stat, GameDataOrInstance< AttackBase, GameData.AttackBaseGameData > attack, StatusEffectQueryParams queryParams, StatBreakdown breakdown = null )
		{
			// Ensure status effect has this parameter
			if( !StatusEffectManager.DoesStatusEffectTypeUseParameter( stat, GameData.StatusEffectDataType.UsesAttackFilter ) )
			{
				throw new System.InvalidOperationException( "Status Effect '" + stat + "' does not use the AttackFilter value but is being checked through CalculateStatValueForAttack. Use CalculateValueForStat." );
			}

			// Inject attack filter into stat calculation
			queryParams.FilterAttack = attack;

			if( IgnoreStatusEffectStatModification )
			{
				return value;
			}

			// Continue with regular calculation
			TryRebuildAllSourcesList();

			for ( int i = 0; i < m_allSources.Count; ++i )
			{
				IStatusEffectContextSource dataOwner = m_allSources[i];

				if ( dataOwner is IStatusEffectContextInstanceSource statusEffectDataOwner && (UnityEngine.MonoBehaviour)statusEffectDataOwner != null )
				{
					var buffer = GetEffectInstanceBuffer();
					try
					{
						statusEffectDataOwner.GetContextStatusEffects( buffer );

						value = StatusEffectUtility.CalculateValueForStat( value, stat, buffer, queryParams,
							breakdown );
					}
					finally
					{
						FreeEffectInstanceBuffer( buffer );
					}
				}

				if ( dataOwner is IStatusEffectContextDataSource gameDataOwner )
				{
					var texOrigin = dataOwner as IStatusEffectOrigin;
					var buffer = GetEffectDataBuffer();
					try
					{
						gameDataOwner.GetContextStatusEffectData( buffer );

						value = StatusEffectUtility.CalculateValueForStat( texOrigin, value, stat, buffer, queryParams,
							(IDisplayName)dataOwner, breakdown );
					}
					finally
					{
						FreeEffectDataBuffer( buffer );
					}
				}
			}

			if ( ParentContext != null )
			{
				value = ParentContext.CalculateStatValueForAttack( value, stat, attack, queryParams, breakdown );
			}

			return value;
		}
		
		/// <summary>
		///  Will calculate the value for any Status Effect.
		/// </summary>
		public float CalculateValueForStat( StatusEffectType stat, StatBreakdown breakdown = null )
		{
			return (float)CalculateValueForStat( StatusEffectUtility.GetStatusEffectDefaultValue( stat ), stat, new StatusEffectQueryParams(), breakdown );
		}

		/// <summary>
		///  Will calculate the value for any Status Effect.
		/// </summary>
		public AdjustedValue CalculateValueForStat( AdjustedValue value, StatusEffectType stat, StatBreakdown breakdown = null )
		{
			return CalculateValueForStat( value, stat, new StatusEffectQueryParams(), breakdown );
		}
		
		/// <summary>
		///  Will calculate the value for any Status Effect.
		/// </summary>
		public float CalculateValueForStat( StatusEffectType stat, StatusEffectQueryParams queryParams, StatBreakdown breakdown = null )
		{
			return (float)CalculateValueForStat( StatusEffectUtility.GetStatusEffectDefaultValue( stat ), stat, queryParams, breakdown );
		}

		/// <summary>
		///  Will calculate the value for any Status Effect.
		/// </summary>
		public AdjustedValue CalculateValueForStat( AdjustedValue value, StatusEffectType stat, StatusEffectQueryParams queryParams, StatBreakdown breakdown = null )
		{
			if( IgnoreStatusEffectStatModification )
			{
                return value;
			}

			TryRebuildAllSourcesList();

			for ( int i = 0; i < m_allSources.Count; ++i )
			{
				IStatusEffectContextSource dataOwner = m_allSources[i];

				if ( dataOwner is IStatusEffectContextInstanceSource statusEffectDataOwner && (UnityEngine.MonoBehaviour)statusEffectDataOwner != null )
				{
					var buffer = GetEffectInstanceBuffer();
					try
					{
						statusEffectDataOwner.GetContextStatusEffects( buffer );

						value = StatusEffectUtility.CalculateValueForStat( value, stat, buffer, queryParams,
							breakdown );
					}
					finally
					{
						FreeEffectInstanceBuffer( buffer );
					}
				}

				if ( dataOwner is IStatusEffectContextDataSource gameDataOwner )
				{
					var texOrigin = dataOwner as IStatusEffectOrigin;
					var buffer = GetEffectDataBuffer();
					try
					{
						gameDataOwner.GetContextStatusEffectData( buffer );

						value = StatusEffectUtility.CalculateValueForStat( texOrigin, value, stat, buffer, queryParams,
							(IDisplayName)dataOwner, breakdown );
					}
					finally
					{
						FreeEffectDataBuffer( buffer );
					}
				}
			}

			if ( ParentContext != null )
			{
				value = ParentContext.CalculateValueForStat( value, stat, queryParams, breakdown );
			}

			return value;
		}
		#endregion

		#region Stat Contains
		/// <summary>
		///  Will check for existence of any Status Effect of a specific data type.
		/// </summary>
		public bool HasStatusEffect( StatusEffectType stat )
		{
			return HasStatusEffect( stat, new StatusEffectQueryParams() );
		}
		
		/// <summary>
		///  Will check for existence of any Status Effect of a specific data type.
		/// </summary>
		public bool HasStatusEffect( StatusEffectType stat, StatusEffectQueryParams queryParams )
		{
			TryRebuildAllSourcesList();

			for ( int i = 0; i < m_allSources.Count; ++i )
			{
				IStatusEffectContextSource dataOwner = m_allSources[ i ];

				if ( dataOwner is IStatusEffectContextInstanceSource statusEffectDataOwner && (UnityEngine.MonoBehaviour)statusEffectDataOwner != null )
				{
					var buffer = GetEffectInstanceBuffer();
					try
					{
						statusEffectDataOwner.GetContextStatusEffects( buffer );

						if( StatusEffectUtility.HasStatusEffect( stat, buffer, queryParams) )
						{
							return true;
						}
					}
					finally
					{
						FreeEffectInstanceBuffer( buffer );
					}
				}

				if ( dataOwner is IStatusEffectContextDataSource gameDataOwner )
				{
					var buffer = GetEffectDataBuffer();
					try
					{
						gameDataOwner.GetContextStatusEffectData( buffer );

						if( StatusEffectUtility.HasStatusEffect( stat, buffer, queryParams ) )
						{
							return true;
						}
					}
					finally
					{
						FreeEffectDataBuffer( buffer );
					}
				}
			}

			return ParentContext != null && ParentContext.HasStatusEffect( stat, queryParams );
		}
		
		/// <summary>
		///  Will check for existence of any Status Effect of a specific data type. 
		///  Search will also contain a selected attack.
		/// </summary>
		public bool HasStatusEffectForAttack( StatusEffectType stat, GameDataOrInstance< AttackBase, GameData.AttackBaseGameData > attack )
		{
			return HasStatusEffectForAttack( stat, attack, new StatusEffectQueryParams() );
		}
		
		/// <summary>
		///  Will check for existence of any Status Effect of a specific data type. 
		///  Search will also contain a selected attack.
		/// </summary>
		public bool HasStatusEffectForAttack( StatusEffectType stat, GameDataOrInstance< AttackBase, GameData.AttackBaseGameData > attack, StatusEffectQueryParams queryParams )
		{
			// Ensure status effect has this parameter
			if( !StatusEffectManager.DoesStatusEffectTypeUseParameter( stat, GameData.StatusEffectDataType.UsesAttackFilter ) )
			{
				throw new System.InvalidOperationException( "Status Effect '" + stat + "' does not use the AttackFilter value but is being checked through CalculateStatValueForAttack. Use CalculateValueForStat." );
			}

			// Inject attack filter into stat calculation
			queryParams.FilterAttack = attack;

			// Continue with regular calculation
			return HasStatusEffect( stat, queryParams );
		}
		#endregion
	}
}
