/*
 * Maps each field type to an editor-side manager that draws the value editor for that field. A
 * manager can also supply a settings editor, a settings summary and an add-field handler. The
 * registry is filled lazily from BGField.FieldTypes on first access. GetManager returns either the
 * shared registered manager or a new instance of the same class.
 */
using System;
using System.Collections.Generic;
using BansheeGz.BGDatabase;
using Object = UnityEngine.Object;

namespace BansheeGz.BGDatabase.Editor
{
    public abstract class BGFieldManagerA
    {
        private static readonly Dictionary<Type, BGFieldManagerA> type2Manager = new Dictionary<Type, BGFieldManagerA>();

        private static Dictionary<Type, BGFieldManagerA> Type2Manager
        {
            get
            {
                // An empty dictionary triggers loading, so the table is built on first use; if
                // loading adds nothing, the next access tries again.
                if (type2Manager.Count == 0)
                {
                    BGEditorUtility.LoadManagers<BGFieldManagerA, BGField.FieldDescriptor>(BGField.FieldTypes, type2Manager);
                }
                return type2Manager;
            }
        }

        public abstract void Edit(BGEntityViewContext context, BGField field, BGEntity entity, BGFieldViewContext fieldContext);

        /// <summary>
        /// A null lookup result is returned as it is. With createNew, a new instance of the
        /// registered manager's class is made through its parameterless constructor; if that
        /// throws, the error is logged and null is returned.
        /// </summary>
        public static BGFieldManagerA GetManager(Type fieldType, bool createNew = false)
        {
            var manager = BGUtil.Get(Type2Manager, fieldType);
            if (!createNew || manager == null) return manager;

            try
            {
                manager = (BGFieldManagerA) Activator.CreateInstance(manager.GetType());
            }
            catch (Exception e)
            {
                UnityEngine.Debug.Log("Can not create a manager " + manager.GetType());
                UnityEngine.Debug.LogException(e);
                return null;
            }

            return manager;
        }

        /// <summary>
        /// A null result means the field type offers no settings editor.
        /// </summary>
        public virtual Action<BGField> GetEditSettings()
        {
            return null;
        }

        public virtual string SettingsToString(BGField field) => field.ConfigToString();

        public virtual AddHandler GetAddHandler()
        {
            return null;
        }

        #region Interfaces

        /// <summary>
        /// Adds a field of a given type to a meta; HasGUI says whether OnGui has anything to draw
        /// before adding.
        /// </summary>
        public abstract class AddHandler
        {
            public virtual bool HasGUI => true;
            public abstract void OnGui(BGMetaEntity meta, Type fieldType);
            public abstract void AddField(BGMetaEntity meta, string name, Type fieldType);
        }

        public interface FieldPostProcessor
        {
            void PostProcess();
        }

        public interface PopupEditorI
        {
            event Action<object, BGField, BGEntity> OnOpen;
            void Open(BGField field, BGEntity entity);
        }
        #endregion
    }
}
