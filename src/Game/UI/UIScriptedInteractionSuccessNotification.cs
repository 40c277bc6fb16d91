/*
 * Gathers stat checks reported by scripts and shows them as one sliding result notification. The
 * Report methods keep only greater-than checks, passed only while IsListening is set. ReportCheck
 * routes each one into a party buffer or the outstanding list. Party-check begin and end events
 * from ScriptManager open and flush the buffer. UpdateResultsAfterNodeChange hands the outstanding
 * list to the live instance's Show. Show removes duplicates, groups the rest into icons, picks a
 * portrait and a success label, then plays the tween. If the panel is already out, Show first
 * slides it back and queues the results.
 */
using Game.GameData;
using Onyx;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

namespace Game.UI
{
    public class UIScriptedInteractionSuccessNotification : OnyxBehavior
    {
        #region static
        public static UIScriptedInteractionSuccessNotification Instance { get; private set; }

        /// <summary>
        /// Checks waiting to be displayed. They are shared statically so reports can arrive even
        /// when no instance exists.
        /// </summary>
        private static List<InteractionStatCheck> s_outstandingStatChecks = new List<InteractionStatCheck>();
        /// <summary>
        /// Holds checks made during an open PartyAny party check until OnEndPartyCheck decides
        /// which to keep.
        /// </summary>
        private static List<InteractionStatCheck> s_partyCheckBuffer = new List<InteractionStatCheck>();
        /// <summary>
        /// Invalid means no party check is open. Only PartyAny ever sets another value, through
        /// OnBeginPartyCheck.
        /// </summary>
        private static SpecialCharacterInstanceID.SpecialCharacterInstance s_openPartyCheckType = SpecialCharacterInstanceID.SpecialCharacterInstance.Invalid;
        /// <summary>
        /// The subscriptions are made when the type is first used, because that is when a static
        /// constructor runs.
        /// </summary>
        static UIScriptedInteractionSuccessNotification()
        {
            ScriptManager.OnBeginPartyCheck.Subscribe(OnBeginPartyCheck);
            ScriptManager.OnEndPartyCheck.Subscribe(OnEndPartyCheck);
        }

        private static void OnBeginPartyCheck(SpecialCharacterInstanceID.SpecialCharacterInstance specialId)
        {
            if (specialId == SpecialCharacterInstanceID.SpecialCharacterInstance.PartyAny)
            {
                s_partyCheckBuffer.Clear();
                s_openPartyCheckType = specialId;
            }
        }

        /// <summary>
        /// For PartyAny, when at least one member passed, the failed checks are dropped. For
        /// example, fail, pass, fail becomes just the pass. When every member failed, all the
        /// failures are kept. Buffered checks then move to the outstanding list and the buffer
        /// closes.
        /// </summary>
        private static void OnEndPartyCheck(SpecialCharacterInstanceID.SpecialCharacterInstance specialId)
        {
            if (s_openPartyCheckType == SpecialCharacterInstanceID.SpecialCharacterInstance.PartyAny)
            {
                if (s_partyCheckBuffer.Any(check => check.IsSuccess))
                {
                    // Remove the bad checks because member selection collapses failures
                    for (int i = s_partyCheckBuffer.Count - 1; i >= 0; i--)
                    {
                        if (!s_partyCheckBuffer[i].IsSuccess)
                        {
                            s_partyCheckBuffer.RemoveAt(i);
                        }
                    }
                }
            }

            s_outstandingStatChecks.AddRange(s_partyCheckBuffer);
            s_openPartyCheckType = SpecialCharacterInstanceID.SpecialCharacterInstance.Invalid;
            s_partyCheckBuffer.Clear();
        }

        /// <summary>
        /// Only GreaterThan and GreaterThanOrEqualTo checks are recorded; any other operator is
        /// silently ignored. NormalizeCheck may rewrite the target and operator before they are
        /// stored.
        /// </summary>
        public static void ReportSkillCheck(CharacterStats character, SkillGameData skill, int target, StatBreakdown breakdown, Operator op)
        {
            if (!IsListening) { return; }
            switch (op)
            {
                case Operator.GreaterThan:
                case Operator.GreaterThanOrEqualTo:
                    StatRequirementAttribute.NormalizeCheck(ref target, ref op);
                    var skillCheck = new InteractionSkillCheck();
                    skillCheck.Checker = character;
                    skillCheck.Target = target;
                    skillCheck.Breakdown = breakdown;
                    skillCheck.Operator = op;
                    skillCheck.Skill = skill;
                    ReportCheck(skillCheck);
                    break;
            }

            
        }

        public static void ReportAttributeCheck(CharacterStats character, AttributeType attribute, int target, StatBreakdown breakdown, Operator op)
        {
            if (!IsListening) { return; }
            switch(op)
            {
                case Operator.GreaterThan:
                case Operator.GreaterThanOrEqualTo:
                    StatRequirementAttribute.NormalizeCheck(ref target, ref op);
                    var attributeCheck = new InteractionAttributeCheck();
                    attributeCheck.Checker = character;
                    attributeCheck.Target = target;
                    attributeCheck.Breakdown = breakdown;
                    attributeCheck.Operator = op;
                    attributeCheck.Attribute = attribute;
                    ReportCheck(attributeCheck);
                    break;
            }
        }
        /// <summary>
        /// Follows the same pattern as the character checks, with the ship configuration recorded
        /// as the checker.
        /// </summary>
        public static void ReportShipAttributeCheck(ShipConfiguration ship, ShipAttributeType attribute, int target, StatBreakdown breakdown, Operator op)
        {
            if (!IsListening) { return; }
            switch (op)
            {
                case Operator.GreaterThan:
                case Operator.GreaterThanOrEqualTo:
                    StatRequirementAttribute.NormalizeCheck(ref target, ref op);
                    var check = new InteractionShipAttributeCheck();
                    check.Checker = ship;
                    check.Target = target;
                    check.Breakdown = breakdown;
                    check.Operator = op;
                    check.Attribute = attribute;
                    ReportCheck(check);
                    break;
            }
        }
        public static void ReportShipCrewRanksCheck(ShipConfiguration ship, ShipCrewJobType jobType, int target, StatBreakdown breakdown, Operator op)
        {
            if (!IsListening) { return; }
            switch (op)
            {
                case Operator.GreaterThan:
                case Operator.GreaterThanOrEqualTo:
                    StatRequirementAttribute.NormalizeCheck(ref target, ref op);
                    var check = new InteractionShipCrewRanksCheck();
                    check.Checker = ship;
                    check.Target = target;
                    check.Breakdown = breakdown;
                    check.Operator = op;
                    check.JobType = jobType;
                    ReportCheck(check);
                    break;
            }
        }

        /// <summary>
        /// While a party check is open, checks wait in the buffer. Otherwise they go straight to
        /// the outstanding list.
        /// </summary>
        private static void ReportCheck(InteractionStatCheck check)
        {
            if (s_openPartyCheckType != SpecialCharacterInstanceID.SpecialCharacterInstance.Invalid)
            {
                s_partyCheckBuffer.Add(check);
            }
            else
            {
                s_outstandingStatChecks.Add(check);
            }
        }

        public static bool IsListening { get; set; }

        /// <summary>
        /// With no live instance, nothing is shown and the outstanding checks are kept for a later
        /// call. Show removes duplicates from the list in place, and the list is then cleared.
        /// </summary>
        public static void UpdateResultsAfterNodeChange()
        {
            if (Instance)
            {
                Instance.Show(s_outstandingStatChecks);
                s_outstandingStatChecks.Clear();
            }
        }

        /// <summary>
        /// Drops both pending lists. It does not reset the open party-check type.
        /// </summary>
        public static void ClearOutstandingChecks()
        {
            s_partyCheckBuffer.Clear();
            s_outstandingStatChecks.Clear();
        }

        #endregion static

        [Tooltip("Manager object for the list of stat checks.")]
        public UIScriptedInteractionStatChecks StatChecks;
        [Tooltip("Texture displaying the portrait of the checking character.")]
        public UITexture PortraitTexture;
        [Tooltip("Parent object of the portrait and related widgets.")]
        public GameObject PortraitParent;
        [Tooltip("Tween that shows and hides the widget.")]
        public UITweenerAggregator ScrollTweener;
        [Tooltip("The label to display the type of success.")]
        public TextMeshPro SuccessTypeLabel;

        /// <summary>
        /// A copy of the checks that wait while the panel slides back in. A copy is needed because
        /// the caller clears its own list after Show returns.
        /// </summary>
        private List<InteractionStatCheck> m_queuedCheck = new List<InteractionStatCheck>();

        /// <summary>
        /// Playing the tween in reverse on wake starts the notification retracted.
        /// </summary>
        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            Instance = this;
            ScrollTweener.OnAllFinished += OnScrollTweenComplete;
            ScrollTweener.Play(false);
        }

        protected override void OnyxDestroy()
        {
            base.OnyxDestroy();
            if (Instance == this)
            {
                Instance = null;
            }
        }

        /// <summary>
        /// An empty list only retracts the panel. If the panel is partly or fully out, it is
        /// retracted and the checks are queued, and OnScrollTweenComplete shows them once the
        /// reverse finishes.
        /// </summary>
        private void Show(List<InteractionStatCheck> checks)
        {
            if (checks == null || checks.Count == 0)
            {
                ScrollTweener.Play(false);
                return;
            }
            else if (ScrollTweener.tweenFactor > 0)
            {
                ScrollTweener.Play(false);
                m_queuedCheck.Clear();
                m_queuedCheck.AddRange(checks);
                return;
            }

            // Walking from the end, each check is removed when it equals any earlier one, so the
            // first occurrence survives. For example, A, B, A becomes A, B.
            for (int i = checks.Count - 1; i >= 0; i--)
            {
                for (int j = i - 1; j >= 0; j--)
                {
                    if (checks[i].Equals(checks[j]))
                    {
                        checks.RemoveAt(i);
                        break;
                    }
                }
            }

            // Each check joins the first group whose first member it collapses with, or starts a
            // new group. Order of first appearance is kept.
            var collection = new List<InteractionStatCheckCollection>();
            for (int i = 0; i < checks.Count; i++)
            {
                bool foundCollection = false;
                for (int j = 0; j < collection.Count; j++)
                {
                    if (checks[i].CollapsesWith(collection[j].StatChecks[0]))
                    {
                        collection[j].StatChecks.Add(checks[i]);
                        foundCollection = true;
                        break;
                    }
                }
                if (!foundCollection)
                {
                    collection.Add(new InteractionStatCheckCollection(checks[i]));
                }
            }

            StatChecks.Load(collection);

            // The portrait is used only when every check shares one checker. A second, different
            // checker resets it to null.
            IDisplayName checker = null;
            for (int i = 0; i < checks.Count; i++)
            {
                if (checker == null)
                {
                    checker = checks[i].Checker;
                }
                else if (checks[i].Checker != checker)
                {
                    checker = null;
                    break;
                }
            }
            var texture = Portrait.GetTexture(checker as MonoBehaviour, Portrait.Style.Small);
            // When no texture comes back, the whole portrait area is hidden rather than left
            // empty.
            if (texture == null)
            {
                PortraitParent.SetActive(false);
            }
            else
            {
                PortraitParent.SetActive(true);
                PortraitTexture.mainTexture = texture;
            }

            uint successCount = 0;
            uint failCount = 0;
            for (int i = 0; i < checks.Count; i++)
            {
                if (checks[i].IsSuccess)
                {
                    successCount++;
                }
                else
                {
                    failCount++;
                }
            }
            // Worked cases: 0 passes and 3 fails gives Failure, 2 passes and 0 fails gives
            // CompleteSuccess, 1 pass and 1 fail gives PartialSuccess, and 1 pass and 0 fails
            // gives Success. The list is never empty here, so the final branch falls back to
            // Success with an on-screen warning.
            ScriptedInteractionSuccessType success;
            if (successCount == 0 && failCount > 0)
            {
                success = ScriptedInteractionSuccessType.Failure;
            }
            else if (successCount > 1 && failCount == 0)
            {
                success = ScriptedInteractionSuccessType.CompleteSuccess;
            }
            else if (successCount > 0 && failCount > 0)
            {
                success = ScriptedInteractionSuccessType.PartialSuccess;
            }
            else if (successCount == 1 && failCount == 0)
            {
                success = ScriptedInteractionSuccessType.Success;
            }
            else
            {
                UIDebug.LogOnScreenWarning("Programming logic error: UIScriptedInteractionSuccessNotification", UIDebug.Department.Programming, 10f);
                success = ScriptedInteractionSuccessType.Success;
            }
            SuccessTypeLabel.text = GetSuccessTypeString(success);

            // Plays the tween forward to slide the panel out, and plays a sound chosen from the
            // success type and the checks.
            ScrollTweener.Play();
            UIAudioManager.Instance.PlayScriptedInteractionCheck(success, checks);
        }
        /// <summary>
        /// Only the end of a reverse play counts. Queued checks are shown then, and the queue is
        /// cleared afterwards.
        /// </summary>
        private void OnScrollTweenComplete(UITweenerAggregator tween)
        {
            if (!tween.forward)
            {
                if (m_queuedCheck.Count > 0)
                {
                    Show(m_queuedCheck);
                    m_queuedCheck.Clear();
                }
            }
        }

        public static string GetSuccessTypeString(ScriptedInteractionSuccessType success)
        {
            switch (success)
            {
                case ScriptedInteractionSuccessType.CompleteSuccess:
                    return GuiStringTable.GetText(2551); // Complete success!
                case ScriptedInteractionSuccessType.PartialSuccess:
                    return GuiStringTable.GetText(2552); // Partial success
                case ScriptedInteractionSuccessType.Success:
                    return GuiStringTable.GetText(2553);  // Success
                case ScriptedInteractionSuccessType.Failure:
                    return GuiStringTable.GetText(2554);  // Failure
                default:
                    return "*Bad ScriptedInteractionSuccessType '" + success.ToString() + "'*";
            }
        }
    }
}
