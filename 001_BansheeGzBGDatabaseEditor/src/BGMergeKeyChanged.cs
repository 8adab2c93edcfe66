/*
 * Makes a key of Repo match its counterpart key2 from Repo2. Apply first decides whether the field
 * lists differ and, if so, rebuilds the list from Repo's fields. It then copies name, comment,
 * controller type, uniqueness and config wherever they differ.
 */
using System;
using System.Collections.Generic;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGMergeKeyChanged : BGMergeKeyA
    {
        private readonly BGKey key2;

        public override OperationEnum Operation
        {
            get { return OperationEnum.Changed; }
        }

        public BGMergeKeyChanged(BGKey key, BGKey key2) : base(key.Meta.Repo, key2.Meta.Repo, key)
        {
            this.key2 = key2;
        }

        public override void Apply()
        {
            var diffFields = false;
            // A count mismatch settles it. Otherwise fields are compared pairwise by position with
            // Equals, stopping at the first mismatch.
            if (Key.CountFields != key2.CountFields)
            {
                diffFields = true;
            }
            else
            {
                for (var i = 0; i < Key.CountFields; i++)
                    if (!Equals(Key.GetField(i), key2.GetField(i)))
                    {
                        diffFields = true;
                        break;
                    }
            }

            if (diffFields)
            {
                var fields = new List<BGField>();
                // key2's fields belong to the other repository, so each is replaced by the field
                // of Key.Meta with the same id, keeping key2's order. A single missing id throws
                // before SetFields, leaving the key's fields unchanged.
                var list2 = key2.FindFields(null);
                for (var i = 0; i < list2.Count; i++)
                {
                    var field2 = list2[i];
                    var field = Key.Meta.GetField(field2.Id, false);
                    BGEditorUtility.Throw(field == null,
                        "Can not change index: meta [$]  does not have required field with id=$, field name is [$] ",
                        Key.Meta.Name, field2.Id, field2.Name);

                    fields.Add(field);
                }

                Key.SetFields(fields);
            }

            if (!string.Equals(Key.Name, key2.Name))
                Key.Name = key2.Name;

            if (!string.Equals(Key.Comment, key2.Comment))
                Key.Comment = key2.Comment;

            if (!string.Equals(Key.ControllerType, key2.ControllerType))
                Key.ControllerType = key2.ControllerType;

            if (Key.IsUnique != key2.IsUnique)
                Key.IsUnique = key2.IsUnique;

            if (!string.Equals(Key.ConfigToString(), key2.ConfigToString()))
                Key.ConfigFromString(key2.ConfigToString());
        }
    }
}
