/*
 * Wraps one table column with its own view context and an optional custom cell renderer. Field
 * columns look up a renderer by the field's full name. The service columns S, Id, #, D, Ok and F
 * map to fixed paths and are looked up as the meta name, a dot and the path. Show disables the GUI
 * when the column's IsDisabled says so. It then gives the cell to the renderer, with DefaultRender
 * as its fallback, or draws it directly.
 */
using System;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGTableEntitiesColumn
    {
        public readonly BGTableView<BGEntity>.Column column;
        public readonly BGFieldViewContext context;

        private BGEntityCellRendererI renderer;

        private BGEntityCellRendererContext rendererContext;

        public BGTableEntitiesColumn(BGMetaEntity meta, BGTableView<BGEntity>.Column column)
        {
            this.column = column ?? throw new Exception("column can not be null");
            // The context starts with the column's current width and the meta's row height.
            context = new BGFieldViewContext(column.GetWidth(), BGTableEntitiesRenderer.GetRowHeight(meta.Id), 0, 1);
            if (column.SetWidth != null)
            {
                var setWidth = column.SetWidth;
                // SetWidth is wrapped so a resize first updates this context and then calls the
                // column's own handler, which may save the width.
                column.SetWidth = w =>
                {
                    context.Set(w, BGTableEntitiesRenderer.GetRowHeight(meta.Id));
                    setWidth(w);
                };
            }

            ResolveRenderer(meta);
        }

        private void ResolveRenderer(BGMetaEntity meta)
        {
            // Field columns are matched by field and skip the name switch.
            if (column is BGFieldColumnI fieldColumn)
            {
                renderer = BGEntityCellRendererProvider.GetRenderer(fieldColumn.Field.FullName);
                rendererContext = new BGEntityCellRendererContext(column.Name) {Field = fieldColumn.Field};
                return;
            }

            string path = null;

            switch (column.Name)
            {
                case "S":
                    path = "_selected";
                    break;

                case "Id":
                    path = "_id";
                    break;

                case "#":
                    path = "_index";
                    break;

                case "D":
                    path = "_deleteButton";
                    break;

                case "Ok":
                    path = "_isValid";
                    break;

                case "F":
                    path = "_popupEditor";
                    break;
            }

            // Any other name, such as the paint column "E", gets no renderer and is always drawn
            // by DefaultRender.
            if (path != null)
            {
                renderer = BGEntityCellRendererProvider.GetRenderer(meta.Name + "." + path);
                rendererContext = new BGEntityCellRendererContext(path);
            }
        }

        public override string ToString()
        {
            return column.Name;
        }


        public void Show(BGEntity entity)
        {
            using (BGUsingEditor.DisableGUI(column.IsDisabled != null && column.IsDisabled(entity)))
            {
                if (renderer != null)
                {
                    rendererContext.Entity = entity;
                    rendererContext.Context = context;
                    // Set again on each call because the entity changes per row; the renderer can
                    // call it to draw the standard cell.
                    rendererContext.DefaultRenderer = () => DefaultRender(entity);
                    renderer.RenderCell(rendererContext);
                    return;
                }

                DefaultRender(entity);
            }
        }

        private void DefaultRender(BGEntity entity)
        {
            // UseGuiMethod chooses between the column's OnGui method and its Gui delegate.
            if (column.UseGuiMethod) column.OnGui(entity, context);
            else column.Gui(entity, context);
        }

        public void Reset()
        {
            // Columns without a custom renderer have nothing to reset.
            renderer?.Reset();
        }
    }
}
