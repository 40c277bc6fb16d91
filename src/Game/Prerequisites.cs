/*
 * Evaluates a prerequisite conditional through ScriptManager against a source object, a target and
 * a main target. The AI-targeting flag is raised only for the duration of the evaluation. Null
 * PrerequisiteData always passes.
 */
using OEIFormats.FlowCharts;
using Onyx;

using UnityEngine;


namespace Game
{
    public static class Prerequisites
    {
        public static bool PassesPrerequisites(GameObject gameObject, GameObject target, GameObject mainTarget, GameData.PrerequisiteData prereqs, ExceptionMode exceptionMode = ExceptionMode.Catch)
        {
            return prereqs != null ? PassesPrerequisites(gameObject, target, mainTarget, prereqs.Conditional, exceptionMode) : true;
        }

        public static bool PassesPrerequisites(GameObject gameObject, GameObject target, GameObject mainTarget, ConditionalExpression prereqs, ExceptionMode exceptionMode = ExceptionMode.Catch)
        {
            // Set this bool to tell ScriptManager.GetEnemy that we want it to apply special AI checks
            // which prevent the AI from considering invalid targets that we wouldn't consider ourselves   
            // to be valid for our AI skills.
            // ex: enemies in web being targeted by stun skills, team not flanked, etc.
            ScriptManager.IsExecutingForAI = true;
            // The finally block lowers the flag even if evaluation throws. Otherwise later non-AI
            // script evaluations would keep applying the AI target checks.
            try
            {
                return ScriptManager.EvaluateExpression(prereqs, gameObject, target, mainTarget, exceptionMode);
            }
            finally
            {
                ScriptManager.IsExecutingForAI = false;
            }
        }

        public static string GetPrerequisiteString(GameData.PrerequisiteData prereqs)
		{
            return string.Empty;
        }
    }
}
