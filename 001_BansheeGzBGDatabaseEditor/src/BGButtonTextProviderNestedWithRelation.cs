/*
 * Builds the button caption for a nested field by naming, for each nested row, the entity that a
 * chosen relation field points to. Init picks the relation field once and stores it in
 * relationField, either from the relationName parameter or automatically. GetButtonText reads that
 * field for up to ten rows of the owner entity's nested list. Parameters advertises the single
 * parameter name that Init looks for.
 */
using System.Collections.Generic;
using BansheeGz.BGDatabase;

namespace BansheeGz.BGDatabase.Editor
{
    [BGButtonTextProvider(Name = "NestedWithRelation", BuiltIn = true,
        Description =
            "Use on nested field. The first single relation field is used to get the name of the row (or use relationName parameter to set relation name explicitly)")]
    public class BGButtonTextProviderNestedWithRelation : BGButtonTextProviderI, BGButtonTextProviderInitializableI,
        BGButtonTextProviderWithParameters
    {
        private const string RelNameParam = "relationName";

        private const int MaxCount = 10;


        /// <summary>
        /// Holds either a BGFieldRelationSingle or a BGFieldManyRelationsSingle; both are read
        /// through GetValue and cast to BGEntity.
        /// </summary>
        private BGField relationField;

        public string[] Parameters
        {
            get { return new string[] {RelNameParam}; }
        }


        public BGButtonTextResponse GetButtonText(BGButtonTextRequest request)
        {
            var response = new BGButtonTextResponse();

            var nestedField = request.Field as BGFieldNested;
            if (nestedField == null)
            {
                response.Text = "ERROR: field is not a nested field!";
                return response;
            }

            // This is null when Init has not run, the field was not nested, or no usable relation
            // field was found.
            if (relationField == null)
            {
                response.Text = "ERROR: Can not find relational field!";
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
                // Example: 3 rows whose targets are A, none and C give "[3]: A | [none] | C".
                response.Text = string.Format("[{0}]: ", list.Count);
                for (int i = 0; i < list.Count && i < MaxCount; i++)
                {
                    if (i != 0)
                    {
                        response.Text += " | ";
                    }

                    BGEntity item = list[i];
                    var entity1 = (BGEntity) relationField.GetValue(item.Index);
                    if (entity1 == null)
                    {
                        response.Text += "[none]";
                    }
                    else
                    {
                        response.Text += entity1.Name;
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


            string relNameOverride = null;
            // A missing parameter map, a missing key or an empty value all fall back to automatic
            // selection.
            if (initRequest.Parameters == null ||
                !initRequest.Parameters.TryGetValue(RelNameParam, out relNameOverride) ||
                string.IsNullOrEmpty(relNameOverride))
            {
                //auto mode
                //walk fields finding first single relation
                List<BGField> fields = meta.FindFields();

                foreach (var field in fields)
                {
                    var relField = field as BGFieldRelationSingle;
                    if (relField == null)
                    {
                        // A many-relations-single field is taken at once, without the owner check
                        // that single relations get.
                        if (field is BGFieldManyRelationsSingle)
                        {
                            relationField = field;
                            return;
                        }

                        continue;
                    }

                    //skipping nested's own field
                    if (relField.Id == meta.OwnerRelationId)
                    {
                        continue;
                    }

                    // Reached only for a single relation that is not the nested meta's
                    // OwnerRelationId field; the first such field wins.
                    relationField = field;
                    return;
                }
            }
            else
            {
                //looking for a specific field
                var field = meta.GetField(relNameOverride, false);
                // The named field is used only if it exists and is one of the two single-target
                // relation kinds; otherwise nothing is assigned here.
                if (field != null && (field is BGFieldRelationSingle || field is BGFieldManyRelationsSingle))
                {
                    relationField = field;
                }
            }
        }
    }
}
