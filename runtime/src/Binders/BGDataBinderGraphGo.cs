using System;
using UnityEngine;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Graph binder: writes the result of a calc graph (run with this game object as context) into a field or property
    /// of a component on the same game object.
    /// </summary>
    public class BGDataBinderGraphGo : BGDataBinderSingleGoA<BGDBGraph>
    {
        private BGDBGraph GraphBinder
        {
            get
            {
                var binder = Binder;
                binder.GraphType = BGCalcGraphTypeEnum.BINDER_GO;
                binder.SetContext(gameObject);
                return binder;
            }
        }

        /// <summary>
        /// Type code of the graph's result
        /// </summary>
        public int TypeCode
        {
            get => Binder.TypeCode;
            set => Binder.TypeCode = value;
        }

        /// <summary>
        /// Type of the graph's result
        /// </summary>
        public Type TargetType => Binder.TargetType;

        /// <summary>
        /// The graph (created with its start unit if there is none)
        /// </summary>
        public BGCalcGraph Graph => GraphBinder.EnsureGraph();

        /// <summary>
        /// Saved form of the graph
        /// </summary>
        public byte[] GraphContent
        {
            get => Binder.GraphContent;
            set => Binder.GraphContent = value;
        }

        public new object ValueToBind => GraphBinder.ValueToBind;

        public override string Error => GraphBinder.Error;

        public override void Bind()
        {
            GraphBinder.SetContext(gameObject);
            base.Bind();
        }
    }
}
