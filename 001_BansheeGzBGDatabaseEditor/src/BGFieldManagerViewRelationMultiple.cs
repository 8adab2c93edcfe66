/*
 * Configures a field linking an entity to several rows of a view: it has no settings editor, names
 * the view in its summary, and reuses the single view relation's add handler with a factory that
 * builds a multiple-view relation field.
 */
using System;
using UnityEditor;


namespace BansheeGz.BGDatabase.Editor
{
    public class BGFieldManagerViewRelationMultiple : BGFieldManagerManyRelationsMultiple
    {
        #region Overrides of BGFieldManagerA

        public override Action<BGField> GetEditSettings()
        {
            return null;
        }

        public override string SettingsToString(BGField field)
        {
            return "Related: " + ((BGFieldViewRelationMultiple) field).View.Name;
        }

        public override AddHandler GetAddHandler()
        {
            return new BGFieldManagerViewRelationSingle.AddHandlerRelation((meta, name, view) => new BGFieldViewRelationMultiple(meta, name, view));
        }

        #endregion
    }
}
