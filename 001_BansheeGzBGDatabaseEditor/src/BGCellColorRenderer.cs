/*
 * Base for cell renderers that lay a colour texture over the default cell drawing. Each one holds
 * coloring settings whose priority it reports, and can chain to a lower-priority DelegateRenderer.
 * The delegate is asked for a texture when this renderer has none, and it is reset along with it.
 */
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public abstract class BGCellColorRenderer : BGEntityCellRendererI
    {
        public BGCellColorRenderer DelegateRenderer;
        private readonly BGColoringModelCell settings;

        public abstract Texture2D GetTexture(BGEntityCellRendererContext context);

        public BGColoringModelCell Settings
        {
            get { return settings; }
        }

        protected BGCellColorRenderer(BGColoringModelCell settings)
        {
            this.settings = settings;
        }

        public int Priority => settings.Priority;
        public BGEntityCellRendererFilter Filter => null;


        public virtual void Reset()
        {
            DelegateRenderer?.Reset();
        }


        public void RenderCell(BGEntityCellRendererContext context)
        {
            //let default renderer go first
            var rect = context.RenderDefault();
            // RenderDefault runs on every event before this check, so the default controls are
            // laid out in every pass; only the overlay is limited to repaint.
            if (!BGEditorUtility.EventIsRepaint) return;

            var texture = GetTexture(context);

            // Fallback goes one level: the delegate's GetTexture is called, not its RenderCell.
            if (!texture && DelegateRenderer != null) texture = DelegateRenderer.GetTexture(context);

            if (texture) GUI.DrawTexture(rect, texture);
        }
    }
}
