/*
 * Configures a field linking an entity to one row of a view rather than a table; it has no
 * settings editor and its summary names the view. Its add handler draws a popup of all views
 * sorted by name and keeps the chosen index. It then passes the view at that index to a factory
 * delegate, which lets the multiple variant share the same handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEditor;


namespace BansheeGz.BGDatabase.Editor
{
    public class BGFieldManagerViewRelationSingle : BGFieldManagerManyRelationsSingle
    {
        #region Overrides of BGFieldManagerA

        public override Action<BGField> GetEditSettings()
        {
            return null;
        }

        public override string SettingsToString(BGField field)
        {
            return "Related: " + ((BGFieldViewRelationSingle) field).View.Name;
        }

        public override AddHandler GetAddHandler()
        {
            return new AddHandlerRelation((meta, name, view) => new BGFieldViewRelationSingle(meta, name, view));
        }

        #endregion

        #region UI

        internal class AddHandlerRelation : AddHandler
        {
            /// <summary>
            /// Factory that builds the new field from the owning table, the name and the chosen
            /// view.
            /// </summary>
            protected readonly Action<BGMetaEntity, string, BGMetaView> newField;

            public AddHandlerRelation(Action<BGMetaEntity, string, BGMetaView> newField)
            {
                this.newField = newField;
            }

            #region Overrides of AddHandler

            /// <summary>
            /// Index into SortedViews kept between OnGui calls; views named B and A are listed as
            /// A, B, so index 1 selects B.
            /// </summary>
            private int relatedIndex;

            public override void OnGui(BGMetaEntity meta, Type fieldType)
            {
                relatedIndex = EditorGUILayout.Popup("Related", relatedIndex,
                    SortedViews.ConvertAll(m => m.Name).ToArray(), BGStyle.Editor_MiniPopup);
            }


            public override void AddField(BGMetaEntity meta, string name, Type fieldType)
            {
                newField(meta, name, GetRelated());
            }

            #region Internal

            protected BGMetaView GetRelated()
            {
                var list = SortedViews;
                // Adding throws when the repository has no views.
                if (list.Count == 0) throw new BGException("Related view is a required field!");

                var related = list[relatedIndex];
                return related;
            }

            #endregion

            #endregion
        }

        internal static List<BGMetaView> SortedViews
        {
            get
            {
                // Rebuilt from the repository on every access, so the popup and GetRelated both
                // see the current views in name order.
                var list = BGRepo.I.FindViews();
                list = new List<BGMetaView>(list.OrderBy(meta => meta.Name));
                return list;
            }
        }

        #endregion
    }
}
