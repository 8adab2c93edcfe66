/*
 * Edits localized text fields with the regular text editor, but first reads the value through
 * IsActionValid, so a failing read shows its message instead.
 */
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor {
    public class BGFieldManagerLocaleText : BGFieldManagerText
    {
        public override void Edit(BGEntityViewContext context, BGField field, BGEntity entity, BGFieldViewContext fieldContext)
        {

            var isActionValid = BGFieldManagerLocaleString.IsActionValid(() =>
            {
                // The value is discarded; the read only tests whether it succeeds.
                field.GetValue(entity.Index);
            }, fieldContext.Options, fieldContext.Last);

            if (!isActionValid) return;
                
            base.Edit(context, field, entity, fieldContext);
        }
    }
}
