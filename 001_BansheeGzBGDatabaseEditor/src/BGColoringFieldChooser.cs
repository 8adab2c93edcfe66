/*
 * List view titled "Fields" whose provider refills one reused buffer, each time it is asked, with
 * the given meta's fields that pass the filter.
 */
using System;
using System.Collections.Generic;
using BansheeGz.BGDatabase;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGColoringFieldChooser : BGListView<BGField>
    {
        private readonly BGMetaEntity meta;

        private readonly List<BGField> fields = new List<BGField>();

        public BGColoringFieldChooser(BGMetaEntity meta, Predicate<BGField> filter) : base("Fields")
        {
            //provider
            Provider = () =>
            {
                meta.FindFields(fields, filter);
                return fields;
            };
        }
    }
}
