/*
 * Holds the editor settings for automatic translation: the source locale, the destination locales,
 * the translator service name, and the credentials and endpoints for each service. The shared
 * instance comes from BGSettingsEditor. Destinations are kept as one comma-separated id string.
 * Adding or removing one parses that string into entities from the localization addon, edits the
 * list, writes it back as a string and fires a settings change.
 */
using System;
using System.Collections.Generic;
using BansheeGz.BGDatabase;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGSettingsLocalization : BGEditorSettingsI
    {
        /// <summary>
        /// This is compared as text with entity.Id.ToString(), so it must hold the id in that same
        /// form for the source locale to be left out of the destinations.
        /// </summary>
        public string TranslationLocaleSourceId;
        /// <summary>
        /// Holds ids joined by commas with no spaces, or null when none are chosen, because
        /// ToString returns null for an empty list.
        /// </summary>
        public string TranslationLocaleDestinationIds;
        public bool TranslateOnlyIfDestinationIsEmpty;

        public string TranslatorService;

        public string WatsonTranslatorUser;
        public string WatsonTranslatorPassword;
        public string WatsonTranslatorUrl;

        public string YandexAPIKey;
        public string YandexUrl = BGTranslationServiceYandex.BaseUrl;

        public string AmazonKey;
        public string AmazonSecret;
        public string AmazonUrl = "https://translate.us-east-1.amazonaws.com/";
        
        public static BGSettingsLocalization Model 
        {
            get
            {
                return BGSettingsEditor.Get<BGSettingsLocalization>();
            }
        }

        public void BeforeSave()
        {

        }

        // The window sizes and the active table list view are the editor's own: these forward to its model.
        float BGEditorSettingsI.SRWidthProp { get => BGSettingsEditor.Model.SRWidthProp; set => BGSettingsEditor.Model.SRWidthProp = value; }
        float BGEditorSettingsI.SRHeightProp { get => BGSettingsEditor.Model.SRHeightProp; set => BGSettingsEditor.Model.SRHeightProp = value; }
        float BGEditorSettingsI.MRWidthProp { get => BGSettingsEditor.Model.MRWidthProp; set => BGSettingsEditor.Model.MRWidthProp = value; }
        float BGEditorSettingsI.MRHeightProp { get => BGSettingsEditor.Model.MRHeightProp; set => BGSettingsEditor.Model.MRHeightProp = value; }
        BGMetaListViewModel BGEditorSettingsI.MetaListViewModelActiveModel => BGSettingsEditor.Model.MetaListViewModelActiveModel;

        public void AddTranslationDestinationLocale(BGId id)
        {
            if (id.IsEmpty)
                return;

            // With no destinations yet, the id is stored as it is without looking it up in the
            // addon; GetDestinationLocales later skips it if no locale matches.
            if (string.IsNullOrEmpty(TranslationLocaleDestinationIds))
            {
                TranslationLocaleDestinationIds = id.ToString();
            }
            else
            {
                // If the addon is missing, or the id matches no locale, nothing changes and no
                // change event fires.
                var addonLocalization = BGRepo.I.Addons.Get<BGAddonLocalization>();
                if (addonLocalization == null)
                    return;

                var allLocales = addonLocalization.Locales;

                var entity = allLocales.Find(e => e.Id == id);
                if (entity == null)
                    return;

                // This list already lacks unknown ids, repeats and the source locale, so writing
                // it back also removes those from the stored string.
                var locales = GetDestinationLocales(allLocales);
                if (locales.Contains(entity))
                    return;

                locales.Add(entity);
                RemoveNonExistent(allLocales, locales);

                TranslationLocaleDestinationIds = ToString(locales);
            }

            BGSettingsEditor.FireChange();
        }

        /// <summary>
        /// Returns without change or event when the id is empty, unknown, or not among the current
        /// destinations.
        /// </summary>
        public void RemoveTranslationDestinationLocale(BGId id)
        {
            if (id.IsEmpty)
                return;

            var addonLocalization = BGRepo.I.Addons.Get<BGAddonLocalization>();
            if (addonLocalization == null)
                return;

            var allLocales = addonLocalization.Locales;

            var entity = allLocales.Find(e => e.Id == id);
            if (entity == null)
                return;

            var locales = GetDestinationLocales(allLocales);
            if (!locales.Contains(entity))
                return;

            locales.Remove(entity);
            RemoveNonExistent(allLocales, locales);

            TranslationLocaleDestinationIds = ToString(locales);

            BGSettingsEditor.FireChange();
        }

        /// <summary>
        /// Keeps the order in which ids first appear, and skips ids that are empty, match no
        /// locale, repeat, or equal the source. For example, "A,B,A" with source B gives just [A].
        /// </summary>
        public List<BGEntity> GetDestinationLocales(List<BGEntity> locales)
        {
            var result = new List<BGEntity>();

            var s = TranslationLocaleDestinationIds;

            if (!string.IsNullOrEmpty(s))
            {
                foreach (var idString in s.Split(','))
                {
                    var id = BGId.Parse(idString);
                    if (id.IsEmpty) continue;

                    var entity = locales.Find(e => e.Id == id);
                    if (entity == null) continue;

                    if (!result.Contains(entity))
                    {
                        if (!string.Equals(TranslationLocaleSourceId, entity.Id.ToString()))
                        {
                            result.Add(entity);
                        }
                       
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Joins the ids with commas, so [A, B] gives "A,B". An empty list gives null rather than
        /// "", and IsNullOrEmpty checks treat both the same.
        /// </summary>
        private string ToString(List<BGEntity> locales)
        {
            if (locales.Count == 0) return null;

            string result = "";
            for (int index = 0; index < locales.Count; index++)
            {
                var entity = locales[index];
                if (index != 0) result += ",";
                result += entity.Id;
            }

            return result;
        }

        /// <summary>
        /// Walks backwards so that RemoveAt does not shift entries that have not been visited yet.
        /// </summary>
        private void RemoveNonExistent(List<BGEntity> locales, List<BGEntity> destinationLocales)
        {
            for (int index = destinationLocales.Count - 1; index >= 0; index--)
            {
                var entity = destinationLocales[index];
                if (!locales.Contains(entity)) destinationLocales.RemoveAt(index);
            }
        }
    }
}
