/*
 * Builds the button caption for a nested field by naming, for each nested row, the meta that the
 * row's meta-reference field points to. Init must run first: it finds the first meta-reference
 * field of the nested meta and keeps it in relationField. GetButtonText then reads that field for
 * every row in the owner entity's nested list.
 */
using System.Collections.Generic;
using BansheeGz.BGDatabase;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGButtonTextProviderNestedWithMetaReference : BGButtonTextProviderI, BGButtonTextProviderInitializableI
    {
        /// <summary>
        /// Caps how many names are listed; the count prefix still shows the full list size.
        /// </summary>
        private const int MaxCount = 10;

        private BGFieldMetaReference relationField;

        public BGButtonTextResponse GetButtonText(BGButtonTextRequest request)
        {
            var response = new BGButtonTextResponse();

            var nestedField = request.Field as BGFieldNested;
            if (nestedField == null)
            {
                response.Text = "ERROR: field is not a nested field!";
                return response;
            }

            // Init found no meta-reference field in the nested meta, or was never called, so there
            // is nothing to name the rows by.
            if (relationField==null)
            {
                response.Text = "ERROR: Can not find BGFieldMetaReference field!";
                return response;
            }

            
            var entity = request.Entity;
            List<BGEntity> list = nestedField[entity.Index];
            if (list == null || list.Count == 0)
            {
                response.Text = "No value";
            }
            else
            {
                // With 12 nested rows the text becomes "[12]: ", then ten names joined by " | ",
                // then " ...".
                response.Text = string.Format("[{0}]: ", list.Count);
                for (int i = 0; i < list.Count && i < MaxCount; i++)
                {
                    if (i != 0)
                    {
                        response.Text += " | ";
                    }

                    BGEntity item = list[i];
                    var meta = relationField[item.Index];
                    if (meta == null)
                    {
                        response.Text += "[none]";
                    }
                    else
                    {
                        response.Text += meta.Name;
                    }
                }

                if (list.Count > MaxCount)
                {
                    response.Text += " ...";
                }
            }

            return response;
        }

        public void Init(BGButtonTextInitRequest initRequest)
        {
            BGFieldNested nested = initRequest.Field as BGFieldNested;
            if (nested == null)
            {
                return;
            }

            BGMetaNested meta = nested.NestedMeta;

            relationField = (BGFieldMetaReference) meta.FindField(field => field is BGFieldMetaReference);
        }
    }
}
