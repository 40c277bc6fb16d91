/*
 * Drives the dialogs for binding and unbinding a soulbound item. TryUnbind asks for a yes/no
 * confirmation before unbinding. TryBind checks the target, the player-only restriction and the
 * scripted bind conditions, then collects the target's bindable classes. With none it shows an
 * error, with one it goes straight to confirmation, and with several it opens the shared selector
 * window. In that case it parks the soulbind and target in static fields until OnSelectedBindClass
 * reads them. TryBindClass shows the final confirmation, and the bind happens only in its dialog
 * callback.
 */
using GuiDataStringIds = Game.GuiStrings;
using Game.GameData;
using Onyx;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game.UI
{
    public static class UISoulbindMessages
    {
        public static void TryUnbind(Soulbind soulbind)
        {
            if (soulbind.IsBound)
            {
                var item = soulbind.Equippable;
                if (item == null)
                    return;

                // Nothing changes until the player answers; the lambda captures this soulbind, so
                // the answer applies to this item even if other dialogs open meanwhile.
                UIMessageBox dialog = UIWindowManager.ShowMessageBox(UIMessageBox.ButtonStyle.YesNo, string.Empty,
                    GuiStringTable.Format(GuiDataStringIds.SoulbindUnbindRequest, soulbind.GetBoundCharacterName(), item.GetName()));

                dialog.OnDialogEnd += (UIMessageBox.Result result, UIMessageBox sender) =>
                {
                    if (result == UIMessageBox.Result.Affirmative)
                        soulbind.Unbind();
                };
            }
        }
        
        public static void TryBind(Equippable item, GameObject target)
        {
            if(item == null)
                throw new ArgumentNullException("item");

            // Clears any earlier pending selection first, so a stale soulbind or target is not
            // left behind when this call ends on a non-selector path.
            s_soulbind = null;
            s_target = null;

            Soulbind soulbind = item.Soulbind;
            if (!soulbind.IsBound)
            {
                CharacterStats stats = target.GetComponent<CharacterStats>();
                if (!stats)
                    return;

                // Paperdoll objects pass the player-only check, as does the player character's own
                // stats.
                if (item.RestrictedToPlayer && stats != GameState.PlayerCharacter.Stats && !Paperdoll.IsObjectPaperdoll(target))
                {
                    UIWindowManager.ShowMessageBox(UIMessageBox.ButtonStyle.Ok, string.Empty, GuiStringTable.GetText(GuiDataStringIds.SoulbindRestrictedToPlayer));
                    return;
                }

                if (!ScriptManager.EvaluateExpression(soulbind.GameData.BindConditions, target))
                {
                    UIWindowManager.ShowMessageBox(UIMessageBox.ButtonStyle.Ok, string.Empty, 
                        GuiStringTable.Format(GuiDataStringIds.SoulbindInvalidTarget, item.GetName(), stats.GetName()));
                    return;
                }

                List<CharacterClassGameData> list = new List<CharacterClassGameData>();

                foreach (var kvpClass in stats.GetAllClassLevelData())
                {
                    // A class qualifies only if its key is set, the soulbind allows it and its
                    // level data reports HasClass. Example: two classes with one allowed yields a
                    // one-element list and skips the selector.
                    if (!kvpClass.Key.IsNullOrEmpty() && soulbind.CanBindClass(kvpClass.Key) && kvpClass.Value.HasClass())
                        list.Add(kvpClass.Key);
                }

                if (list.Count == 0)
                {
                    UIWindowManager.ShowMessageBox(UIMessageBox.ButtonStyle.Ok, string.Empty,
                        GuiStringTable.Format(GuiDataStringIds.SoulbindNotSupportAnyClass, soulbind.GameData.GetBindableClassesString()));
                }
                else if (list.Count == 1)
                {
                    CharacterClassGameData classData = list[0];
                    TryBindClass(soulbind, target, classData);
                }
                else
                {
                    // Parked here because the selector callback receives only the chosen entry.
                    s_soulbind = soulbind;
                    s_target = target;

                    UISingletonHudWindow<UISelectorWindow>.Instance.Set(list.Cast<IDisplayName>(),
                        GuiStringTable.GetText(GuiDataStringIds.SoulbindDefaultHeader),
                        GuiStringTable.Format(GuiDataStringIds.SoulbindSelectClassPrompt, item.GetName(), stats.GetName()));
                    UISingletonHudWindow<UISelectorWindow>.Instance.Callback.Subscribe(OnSelectedBindClass);
                    UISingletonHudWindow<UISelectorWindow>.Instance.ShowWindow();
                }
            }
        }

        /// <summary>
        /// A null selection binds nothing; both paths clear the parked fields afterwards.
        /// </summary>
        private static void OnSelectedBindClass(IDisplayName selected)
        {
            if(selected != null)
                TryBindClass(s_soulbind, s_target, (CharacterClassGameData)selected);

            s_soulbind = null;
            s_target = null;
        }

        private static void TryBindClass(Soulbind soulbind, GameObject target, CharacterClassGameData classData)
        {
            UIMessageBox dialog = UIWindowManager.ShowMessageBox(UIMessageBox.ButtonStyle.YesNo, GuiStringTable.GetText(GuiDataStringIds.SoulbindDefaultHeader), 
                GuiStringTable.Format(GuiDataStringIds.SoulbindConfirmation, soulbind.Equippable.GetName(), CharacterStatsUtility.Name(target), classData.GetDisplayName()));

            dialog.OnDialogEnd += (UIMessageBox.Result result, UIMessageBox sender) =>
            {
                if (result == UIMessageBox.Result.Affirmative)
                    soulbind.Bind(target, classData);
            };
        }

        /// <summary>
        /// Shared across all calls, so only one multi-class selection can be pending; a new TryBind
        /// overwrites it.
        /// </summary>
        private static Soulbind s_soulbind;
        private static GameObject s_target;
    }
}
