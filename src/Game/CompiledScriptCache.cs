using Game.GameData;
using OEIFormats.FlowCharts;
using OEIFormats.FlowCharts.AI;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq.Expressions;
using Debug = UnityEngine.Debug;
using Onyx;

namespace Game
{
    public class ScriptCallDataEqualityComparer : IEqualityComparer<ScriptCallData>
    {
        /// <summary>
        /// A singleton instance of ScriptCallDataEqualityComparer, for convenience
        /// </summary>
        public static readonly ScriptCallDataEqualityComparer Instance = new ScriptCallDataEqualityComparer();

        public bool Equals(ScriptCallData x, ScriptCallData y)
        {
            return (x.ParameterHash == y.ParameterHash);
        }

        public int GetHashCode(ScriptCallData obj)
        {
            return obj.ParameterHash;
        }
    }

    /// <summary>
    /// A versiona of a script/comparer that has had it's reflection call pre-compiled via System.Linq.Expressions.
    /// Reflection is a fairly slow process and running methods through it will bottleneck a typical frame eventually.
    /// Can give a 2x speedup in cases where this is a problem.
    /// </summary>
    public static class CompiledScriptCache
    {
        private static bool m_initialized = false;

        // Script/Conditional calls that are executed ~every frame.
        // - These are initialized at startup and never changed.
        private static Dictionary<ScriptCallData, Action> m_highFrequencyCompiledScriptCalls = new Dictionary<ScriptCallData, Action>(32, ScriptCallDataEqualityComparer.Instance);
        private static Dictionary<ScriptCallData, Func<bool>> m_highFrequencyCompiledConditionalCalls = new Dictionary<ScriptCallData, Func<bool>>(600, ScriptCallDataEqualityComparer.Instance);

        // Script/Conditional calls that are executed ~1->2 times a second
        // - These are initialized when touched and cleared out at load time (to prevent who knows how many different versions from accumulating).
        private static Dictionary<ScriptCallData, Action> m_lowFrequencyCompiledScriptCalls = new Dictionary<ScriptCallData, Action>(256, ScriptCallDataEqualityComparer.Instance);
        private static Dictionary<ScriptCallData, Func<bool>> m_lowFrequencyCompiledConditionalCalls = new Dictionary<ScriptCallData, Func<bool>>(1024, ScriptCallDataEqualityComparer.Instance);

        private static int m_highFrequencyCacheHits = 0;
        private static int m_lowFrequencyCacheHits = 0;

        public static void Init()
        {
            if (m_initialized)
            {
                return;
            }
            m_initialized = true;

            // Get every conditional + script in the game
            List<ScriptCallData> conditionalCalls = new List<ScriptCallData>();
            List<ScriptCallData> scriptCalls = new List<ScriptCallData>();

            // 1) Get all unique conditionals / scripts calls in the game
            // -- Abilities
            List<GenericAbilityGameData> abilities = new List<GenericAbilityGameData>();
            ResourceManager.GetGameDataObjects(abilities);
            foreach (GenericAbilityGameData ability in abilities)
            {
                if (ability.ActivationPrerequisites != null)
                    ability.ActivationPrerequisites.Conditional.GetAllScriptCalls(conditionalCalls);
                if (ability.ApplicationPrerequisites != null)
                    ability.ApplicationPrerequisites.Conditional.GetAllScriptCalls(conditionalCalls);
                if (ability.DeactivationPrerequisites != null)
                    ability.DeactivationPrerequisites.Conditional.GetAllScriptCalls(conditionalCalls);
            }

            // -- AI (there's a lot here)
            IEnumerable<AIBehaviorData> behaviors = ResourceManager.AIManager.GetAllAIBehaviorData();
            foreach (AIBehaviorData behavior in behaviors)
            {
                foreach (var node in behavior.Nodes)
                {
                    AIStateData stateNode = node as AIStateData;
                    if (stateNode != null)
                    {
                        // -- Conditional
                        stateNode.Conditionals.GetAllScriptCalls(conditionalCalls);

                        // -- Script
                        foreach (ScriptCall call in stateNode.OnUpdateScripts)
                        {
                            scriptCalls.Add(call.Data);
                        }
                    }
                }
            }

            // 2) Go over all calls and compile / cache their methods
            Stopwatch stopwatch = new Stopwatch();
            Debug.Log("Precompiling " + conditionalCalls.Count.ToString() + " conditionals and " + scriptCalls.Count.ToString() + " scripts...");
            stopwatch.Start();

            // -- conditionals 
            foreach (ScriptCallData call in conditionalCalls)
            {
                CompileAndCacheHighFrequencyConditionalCall(call);
            }

            // -- scripts
            foreach (ScriptCallData call in scriptCalls)
            {
                CompileAndCacheHighFrequencyScriptCall(call);
            }

            Debug.Log("Precompiled scripts and conditionals (" + stopwatch.ElapsedMilliseconds.ToString() + "ms)");
        }


        private static Action CompileAndCacheHighFrequencyScriptCall(ScriptCallData scriptCall)
        {
            try
            {
                return CompileAndCacheScriptCall(scriptCall, m_highFrequencyCompiledScriptCalls);
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
                return null;
            }
        }

        private static Func<bool> CompileAndCacheHighFrequencyConditionalCall(ScriptCallData conditionalCall)
        {
            try
            {
                return CompileAndCacheConditionalCall(conditionalCall, m_highFrequencyCompiledConditionalCalls);
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
                return null;
            }
        }


        public static Action CompileAndCacheLowFrequencyScriptCall(ScriptCallData scriptCall)
        {
            return CompileAndCacheScriptCall(scriptCall, m_lowFrequencyCompiledScriptCalls);
        }
        
        public static Func<bool> CompileAndCacheLowFrequencyConditionalCall(ScriptCallData conditionalCall)
        {
            return CompileAndCacheConditionalCall(conditionalCall, m_lowFrequencyCompiledConditionalCalls);
        }

        public static void ClearLowFrequencyCaches()
        {
            m_highFrequencyCacheHits = 0;
            m_lowFrequencyCacheHits = 0;
            // Clear the low frequency caches
            m_lowFrequencyCompiledConditionalCalls.Clear();
            m_lowFrequencyCompiledScriptCalls.Clear();
        }

        private static Action CompileAndCacheScriptCall(ScriptCallData scriptCall, Dictionary<ScriptCallData, Action> cache)
        {
            Action action = null;
            if (!cache.TryGetValue(scriptCall, out action))
            {
                // Not found, we need to compile it
                action = CompileScriptCall(scriptCall);

                if (action != null)
                {
                    cache.Add(scriptCall, action);
                }
            }
            return action;
        }
        

        /// <summary>
        /// Takes a conditional call, compiles down to a "Func<bool>" and caches it.
        /// </summary>
        private static Func<bool> CompileAndCacheConditionalCall(ScriptCallData conditionalCall, Dictionary<ScriptCallData, Func<bool>> cache)
        {
            Func<bool> action = null;
            if (!cache.TryGetValue(conditionalCall, out action))
            {
                // Not found, we need to compile it
                action = CompileConditionalCall(conditionalCall);

                if (action != null)
                {
                    cache.Add(conditionalCall, action);
                }
            }
            return action;
        }


        private static Func<bool> CompileConditionalCall(ScriptCallData callData)
        {
            ScriptManager.ScriptMethodData methodData = ScriptManager.GetConditionalMethodData(callData);
            Expression[] parameters = GetParameters(methodData, callData);
            if (parameters == null)
            {
                return null;
            }

            MethodCallExpression methodCall = Expression.Call(methodData.MethodInfo, parameters);
            return Expression.Lambda<Func<bool>>(methodCall).Compile();
        }


        /// <summary>
        /// Taken an arbitrary script call, builds it up into an Action delegate and compiles it.
        /// </summary>
        private static Action CompileScriptCall(ScriptCallData callData)
        {
            ScriptManager.ScriptMethodData methodData = ScriptManager.GetScriptOrPreferenceMethodData(callData);
            Expression[] parameters = GetParameters(methodData, callData);
            if (parameters == null)
            {
                return null;
            }

            MethodCallExpression methodCall = Expression.Call(methodData.MethodInfo, parameters);
            return Expression.Lambda<Action>(methodCall).Compile();
        }

        private static Expression[] GetParameters(ScriptManager.ScriptMethodData methodData, ScriptCallData callData)
        {
            Expression[] parms = new Expression[methodData.ParameterInfo.Length];
            string errorString;
            object[] paramValues = ScriptManager.GetParameters(methodData, callData, ExceptionMode.Ignore, out errorString);

            if (!String.IsNullOrEmpty(errorString))
            {
                Debug.LogError("Error compiling script/conditional call: " + errorString);
                return null;
            }

            for (int i = 0; i < methodData.ParameterInfo.Length; ++i)
            {
                // Convert each param into a constant expression for the param type
                parms[i] = Expression.Constant(paramValues[i], methodData.ParameterInfo[i].ParameterType);
            }
            return parms;
        }


        /// <summary>
        /// Attempts to find a script/conditional call in the list of high/low frequency compiled scripts calls.
        /// </summary>
        public static bool TryGetCompiledScript(ScriptCallData scriptCall, out Action action)
        {
            if (m_highFrequencyCompiledScriptCalls.TryGetValue(scriptCall, out action))
            {
                ++m_highFrequencyCacheHits;
                return true;
            }
            if (m_lowFrequencyCompiledScriptCalls.TryGetValue(scriptCall, out action))
            {
                ++m_lowFrequencyCacheHits;
                return true;
            }
            return false;
        }

        public static bool TryGetCompiledConditional(ScriptCallData scriptCall, out Func<bool> action)
        {
            if (m_highFrequencyCompiledConditionalCalls.TryGetValue(scriptCall, out action))
            {
                ++m_highFrequencyCacheHits;
                return true;
            }
            if (m_lowFrequencyCompiledConditionalCalls.TryGetValue(scriptCall, out action))
            {
                ++m_lowFrequencyCacheHits;
                return true;
            }
            return false;
        }
    }
}
