/*
 * The abstract component keeps one serialized binder model and routes every property through
 * Binder. Binder recreates the model if it is null and, on each access, points the model's target
 * game object at this component's game object. Bind asks the model to write its value. In play
 * mode with LiveUpdate on, Bind also registers BindChecked as the model's field listener, once;
 * OnDestroy removes the listeners if they were added.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Base of the binder components with one target on their own game object; the binder model (T) holds the target and the source.
    /// </summary>
    public abstract class BGDataBinderSingleGoA<T> : BGDataBinderGoA where T : BGDBA, new()
    {
        /// <summary>
        /// Serialized with the component; read it through Binder rather than directly, so that the
        /// model exists and targets this game object.
        /// </summary>
        [SerializeField] private T binder = new T();

        /// <summary>
        /// Set once the field listeners are added, so repeated Bind calls do not register
        /// BindChecked again and OnDestroy knows whether there is anything to remove.
        /// </summary>
        private bool listening;

        /// <summary>
        /// The binder model (its target game object is this component's)
        /// </summary>
        protected T Binder
        {
            get
            {
                if (binder == null) binder = new T();
                binder.TargetGameObject = gameObject;
                return binder;
            }
        }

        public Component TargetComponent
        {
            get => Binder.TargetComponent;
            set => Binder.TargetComponent = value;
        }

        public string TargetFieldName
        {
            get => Binder.TargetFieldName;
            set => Binder.TargetFieldName = value;
        }

        public bool IsTargetProperty
        {
            get => Binder.IsTargetProperty;
            set => Binder.IsTargetProperty = value;
        }

        public List<PathItem> Path
        {
            get => Binder.Path;
            set => Binder.Path = value;
        }

        public bool IncludePrivate
        {
            get => Binder.IncludePrivate;
            set => Binder.IncludePrivate = value;
        }

        public bool LiveUpdate
        {
            get => Binder.LiveUpdate;
            set => Binder.LiveUpdate = value;
        }

        public MemberInfo TargetAsMember => Binder.TargetAsMember;

        public string TargetAsString => Binder.TargetAsString;

        public object ValueToBind => Binder.ValueToBind;

        public override string Error => Binder.Error;

        public override void Bind()
        {
            Binder.Bind();
            if (Binder.LiveUpdate && Application.isPlaying && !listening)
            {
                listening = true;
                Binder.AddFieldsListeners(BindChecked);
            }
        }

        protected virtual void OnDestroy()
        {
            if (!listening) return;
            listening = false;
            // Uses the raw field rather than Binder, so teardown does not create a new model just
            // to remove listeners.
            binder?.RemoveFieldsListeners();
        }
    }
}
