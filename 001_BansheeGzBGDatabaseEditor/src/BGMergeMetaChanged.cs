/*
 * Makes a meta of Repo match its counterpart meta2 in Repo2. Details sets seven properties of the
 * two side by side. Apply checks both metas and then copies each of those same seven properties
 * that differs.
 */
using System.Text;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGMergeMetaChanged : BGMergeMetaA
    {
        private readonly BGMetaEntity meta2;

        public override OperationEnum Operation
        {
            get { return OperationEnum.Changed; }
        }

        public BGMergeMetaChanged(BGMetaEntity meta, BGMetaEntity meta2) : base(meta.Repo, meta2.Repo, meta)
        {
            this.meta2 = meta2;
        }

        public override string Details
        {
            get
            {
                var builder = new StringBuilder();
                // Each AddDetail call pairs the value in Repo with the value in Repo2 under one
                // label.
                AddDetail(builder, "Name", Meta.Name, meta2.Name);
                AddDetail(builder, "EmptyName", Meta.EmptyName, meta2.EmptyName);
                AddDetail(builder, "UniqueName", Meta.UniqueName, meta2.UniqueName);
                AddDetail(builder, "Singleton", Meta.Singleton, meta2.Singleton);
                AddDetail(builder, "UserDefinedReadonly", Meta.UserDefinedReadonly, meta2.UserDefinedReadonly);
                AddDetail(builder, "ControllerType", Meta.ControllerType, meta2.ControllerType);
                AddDetail(builder, "Comment", Meta.Comment, meta2.Comment);

                return builder.ToString();
            }
        }

        public override void Apply()
        {
            // Both sides are checked, so a system or addon-owned meta on either side stops the
            // change before any property is written.
            Check(Meta, "meta");
            Check(meta2, "meta");

            // Each assignment runs only when the values differ, so unchanged properties see no
            // setter call.
            if (!string.Equals(Meta.Name, meta2.Name))
                Meta.Name = meta2.Name;

            if (Meta.EmptyName != meta2.EmptyName)
                Meta.EmptyName = meta2.EmptyName;

            if (Meta.UniqueName != meta2.UniqueName)
                Meta.UniqueName = meta2.UniqueName;

            if (Meta.Singleton != meta2.Singleton)
                Meta.Singleton = meta2.Singleton;

            if (Meta.UserDefinedReadonly != meta2.UserDefinedReadonly)
                Meta.UserDefinedReadonly = meta2.UserDefinedReadonly;

            if (Meta.ControllerType != meta2.ControllerType)
                Meta.ControllerType = meta2.ControllerType;

            if (!string.Equals(Meta.Comment, meta2.Comment))
                Meta.Comment = meta2.Comment;
        }
    }
}
