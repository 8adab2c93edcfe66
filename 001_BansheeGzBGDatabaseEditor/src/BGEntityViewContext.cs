/*
 * Carries the view mode and an optional parent view for entity views, and forwards edit
 * notifications to a registered widget. Both setters do nothing while Widget is null, so callers
 * can report changes before any widget is attached.
 */
using BansheeGz.BGDatabase;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGEntityViewContext
    {
        public enum ModeEnum
        {
            Table, Editor
        }

        /// <summary>
        /// Implemented by a widget that records the field changed last and the entity and field
        /// last requested for editing.
        /// </summary>
        public interface ViewSource
        {
            BGId LastChangedFieldId { set; }
            BGId LastEditRequestEntityId {  set;  get; }
            BGId LastEditRequestFieldId { set; get;  }
            void AssignToContext();
        }

        private readonly ModeEnum mode;
        public  ViewSource Widget;

        public readonly BGViewWithDelegate parentView;

        public BGEntityViewContext(ModeEnum mode, BGHistoryManager historyManager = null)
        {
            this.mode = mode;
        }

        public BGEntityViewContext(ModeEnum mode, BGHistoryManager historyManager, BGViewWithDelegate parentView)
        {
            this.mode = mode;
            this.parentView = parentView;
        }

        public ModeEnum Mode => mode;

        public void SetLastUpdatedFieldId(BGId fieldId)
        {
            if(Widget!=null) Widget.LastChangedFieldId = fieldId;
        }

        /// <summary>
        /// One null check covers both writes, so the widget gets the entity id and the field id
        /// together or not at all.
        /// </summary>
        public void SetLastEditRequestEntityId(BGId entityId, BGId fieldId)
        {
            if (Widget == null) return;
                Widget.LastEditRequestEntityId = entityId;
                Widget.LastEditRequestFieldId = fieldId;
        }
        
    }
}
