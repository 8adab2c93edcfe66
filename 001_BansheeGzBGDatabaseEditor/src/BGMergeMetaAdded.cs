/*
 * Adds a top-level meta from the other repository to Repo. Before CloneMeta copies it, Apply
 * checks in turn: addon/system status, name uniqueness, id clash and nestedness.
 */
using System;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGMergeMetaAdded : BGMergeMetaA
    {
        /// <summary>
        /// Both are passed through to CloneMeta, and neither is assigned in this class.
        /// </summary>
        protected Predicate<BGField> FieldFilter;
        protected Action<BGField> OnAfterFieldCreated;

        public override OperationEnum Operation
        {
            get { return OperationEnum.Added; }
        }

        public BGMergeMetaAdded(BGRepo repo, BGMetaEntity meta) : base(repo, meta.Repo, meta)
        {
        }

        public override void Apply()
        {
            Check(Meta, "meta");

            Repo.ErrorIfMetaNameIsNotUnique(Meta.Name);

            BGEditorUtility.Throw(Repo.HasMeta(Meta.Id), "Can not add meta: meta with id $ already exists", Meta.Id);
            BGEditorUtility.Throw(Meta is BGMetaNested, "Can not add meta: nested meta do not support add/remove- merge corresponding nested field instead");

            CheckNotSystem(Meta);


            //clone 
            CloneMeta(Repo, Meta, FieldFilter, OnAfterFieldCreated);
        }
    }
}
