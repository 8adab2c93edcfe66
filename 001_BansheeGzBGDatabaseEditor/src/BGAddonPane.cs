using System;
using System.Collections.Generic;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public abstract class BGAddonPane<T> : BGVerticalPane where T : BGAddon
    {
        protected bool enabled;

        private BGRepo mainRepo;

        protected BGAddonPane()
        {
            UseScrollView = true;
            Add(new BGView.DefaultView(() =>
            {
                var repo = Repo;
                // Re-read on every GUI pass so the toggle follows the repo even when the addon was
                // added or removed elsewhere.
                enabled = repo.Addons.Has(AddonType);
                
                BGEditorUtility.Horizontal(() =>
                {
                    BGEditorUtility.HelpBox(Description, MessageType.Info);
                    var helpUrl = HelpUrl;
                    if (helpUrl != null && BGEditorUtility.Button("Help", 100)) Application.OpenURL(helpUrl);
                });

                // Subclasses that report IsDisabled get only the description and help row, with no
                // toggle or settings.
                if (IsDisabled)
                {
                    return;
                }
                
                BGEditorUtility.Toggle("Enabled", enabled, b =>
                {
                    if (b)
                    {
                        T addon = null;
                        try
                        {
                            // If creation or OnBeforeAdd throws, Exit aborts the callback, so a
                            // half-initialised addon is never added.
                            addon = AddonType.Create<T>();
                            addon.OnBeforeAdd(repo);
                        }
                        catch (Exception e)
                        {
                            //ignore UnityEngine.ExitGUIException
                            if (e is ExitGUIException) throw;
                            BGEditorUtility.Exit("Addon can not be enabled. Reason: $", e.Message);
                        }

                        repo.Addons.Add(addon);
                    }
                    else
                    {
                        try
                        {
                            // Throws when another addon requires this one; Exit then stops the
                            // callback so the addon stays in the repo.
                            AddonCanBeDeleted();
                        }
                        catch (Exception e)
                        {
                            //ignore UnityEngine.ExitGUIException
                            if (e is ExitGUIException) throw;
                            BGEditorUtility.Exit("Addon can not be disabled. Reason: $", e.Message);
                        }

                        // When Disable returns false, the addon stays and the enabled flag is left
                        // unchanged.
                        if (!Disable()) return;
                        repo.Addons.Remove<T>();
                    }

                    enabled = b;
                    // Ends the current GUI pass because the addon set changed while the layout was
                    // being drawn.
                    GUIUtility.ExitGUI();
                });

                // Get is only reached after Has returned true, or after the addon was added in
                // this same pass.
                if (enabled) GuiEnabled(repo.Addons.Get<T>());
            }));
        }

        /// <summary>
        /// Addon settings description
        /// </summary>
        protected abstract string Description { get; }

        /// <summary>
        /// Addon help url
        /// </summary>
        protected abstract string HelpUrl { get; }

        /// <summary>
        /// Addon GUI
        /// </summary>
        protected virtual void GuiEnabled(T addon) { }

        /// <summary>
        /// Get addon type. Used as a key in Addons table
        /// </summary>
        protected Type AddonType => typeof(T);

        protected virtual bool IsDisabled => false;

        /// <summary>
        /// Repo to show addon settings of
        /// </summary>
        protected BGRepo Repo => mainRepo ?? (mainRepo = BGRepo.I);

        /// <summary>
        /// Nothing in this class calls this hook.
        /// </summary>
        virtual protected void AddonCanBeAdded(T addon) { }

        ///<summary> Can throw an exception with details, why the addon can not be removed.
        /// <para>Will be executed before the addon is removed. </para>
        /// </summary>
        virtual protected void AddonCanBeDeleted()
        {
            var thisAddonType = AddonType;
            
            //find dependent addons. 
            foreach (var addon in Repo.Addons.Addons)
            {
                var addonType = addon.GetType();
                if (addonType == thisAddonType)
                {
                    continue;
                }

                var requiredAddons = addon.GetRequiredAddons();
                BGEditorUtility.Throw(requiredAddons != null && requiredAddons.Contains(thisAddonType), "Addon $ depends on this addon. Remove it first.", addon.Name);
            }
        }

        /// <summary>
        /// If empty method - request for a change will be executed. Otherwise it's up to user to verify and save manually
        /// </summary>
        virtual protected bool Disable() => true;
    }
}
