/*
 * Draws a field cell as a button and, on a click, opens an "Edit value" popup whose contents
 * subclasses draw in PopupGui. Edit stores the entity context, and when the button is clicked it
 * clears keyboard focus, records the edit request, raises OnOpen and opens the popup. When the
 * popup closes its position is saved under WindowKey and the popup reference is cleared. Button
 * text comes from an assigned text provider first, then from GetButtonText, and a texture is drawn
 * when neither yields text.
 */
using System;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public abstract class BGFieldManagerWithButtonA : BGFieldManagerA, BGFieldManagerA.PopupEditorI,
        BGFieldManagerWithButtonI
    {
        protected BGEntityViewContext entityContext;
        protected EditorWindow popup;

        public BGButtonTextProviderI ButtonTextProvider { private get; set; }
        protected abstract Vector2 PopupSize { get; }
        protected virtual string WindowKey => "BGZ.D.WPSL";

        protected abstract void PopupGui(BGEntity entity, BGField field);

        public event Action<object, BGField, BGEntity> OnOpen;

        public virtual void Open(BGField field, BGEntity entity)
        {
            OnOpen?.Invoke(this, field, entity);
        }

        public override void Edit(BGEntityViewContext context, BGField field, BGEntity entity,
            BGFieldViewContext fieldContext)
        {
            entityContext = context;


            if (!Button(field, entity, fieldContext)) return;
            BGEditorUtility.ResetKeyboardControl();

            context.SetLastEditRequestEntityId(entity.Id, field.Id);
            Open(field, entity);
            Popup(field, entity);
        }

        protected virtual void Popup(BGField field, BGEntity entity)
        {
            // Size and key are copied into locals so the close callback saves under the key that
            // was current when the popup opened.
            var popupSize = PopupSize;
            var key = WindowKey;
            popup = BGPopup.GetPopup("Edit value", w => { PopupGui(entity, field); },
                null, w =>
                {
                    BGEditorUtility.SaveWindowPosition(w, key);
                    OnClose(w);
                });
            BGEditorUtility.ShowWindowWithPosition(popup, key, popupSize.x, popupSize.y);
        }

        protected virtual void OnClose(EditorWindow popup)
        {
            this.popup = null;
        }

        protected virtual bool Button(BGField field, BGEntity entity, BGFieldViewContext fieldContext)
        {
            //text
            if (!GetTextFromTextProvider(ButtonTextProvider, field, entity, out var text))
                text = GetButtonText(field, entity, fieldContext);
            // HasValue affects only the style; false picks the no-value look.
            var buttonStyle = GetMyButtonStyle(fieldContext.Last, HasValue(field, entity));

            //texture / text 
            if (text != null)
            {
                if (!GUILayout.Button(text, buttonStyle, fieldContext.Options))
                    return false;
            }
            else
            {
                if (!GUILayout.Button(GetButtonTexture(field, entity, fieldContext), buttonStyle,
                    fieldContext.Options))
                    return false;
            }

            return true;
        }

        protected virtual bool HasValue(BGField field, BGEntity entity)
        {
            return true;
        }

        protected virtual string GetButtonText(BGField field, BGEntity entity, BGFieldViewContext fieldContext)
        {
            return null;
        }

        protected virtual Texture2D GetButtonTexture(BGField field, BGEntity entity, BGFieldViewContext fieldContext)
        {
            return null;
        }


        protected virtual GUIStyle GetMyButtonStyle(bool last, bool hasValue)
        {
            return GetButtonStyle(last, hasValue);
        }

        /// <summary>
        /// Picks one of four styles: last cell or not, with or without a value; cells that are not
        /// last get the "LB" variants.
        /// </summary>
        public static GUIStyle GetButtonStyle(bool last, bool hasValue = true)
        {
            GUIStyle buttonStyle;
            if (hasValue)
                buttonStyle = last ? BGStyle.CellButton : BGStyle.CellButtonLB;
            else
                buttonStyle = last ? BGStyle.CellButtonNoValue : BGStyle.CellButtonNoValueLB;
            return buttonStyle;
        }


        public static bool GetTextFromTextProvider(BGButtonTextProviderI textProvider, BGField field, BGEntity entity,
            out string text)
        {
            text = null;
            // Returns false with null text when no provider is set or when it throws, the
            // exception being logged. A true result with null text still skips GetButtonText in
            // Button.
            if (textProvider == null) return false;

            try
            {
                // The request is disposed once the response text has been read.
                using (var request = BGButtonTextRequest.Get(entity, field))
                {
                    var response = textProvider.GetButtonText(request);
                    text = response.Text;
                }
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
                return false;
            }

            return true;
        }
    }
}
