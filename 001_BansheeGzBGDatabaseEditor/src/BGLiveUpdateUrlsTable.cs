/*
 * Builds an editable table of live-update web server URLs, with one row per entry in the urls
 * collection. Each row has columns for the address, format, linked meta, HTTP method, parameters,
 * headers and a delete button. Column widths are kept in instance fields, so a resize lasts as
 * long as this table object does. The list of metas is captured once in the constructor. Adding
 * and deleting go through the urls object and then stop the current GUI pass, and the Provider
 * lambda reads the live list on every draw.
 */
using System;
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGLiveUpdateUrlsTable : BGTableView<BGLiveUpdateUrl>
    {
        public BGLiveUpdateUrlsTable(BGLiveUpdateUrls urls):base("URLs")
        {
            // The meta snapshot is taken only here, so metas added to the repo later appear only
            // after a new table is built.
            BGRepo.I.ForEachMeta(meta => metas.Add(meta));

            Add(new ColumnString("URL", item => item.URL, (item, value) => item.URL = value)
            {
                GetWidth = () => urlWidth,
                SetWidth = f => urlWidth = f,
                Tooltip = () => "URL with protocol, i.e. http://some-server.com[:someport]"
            });

            Add(new Column("Format")
            {
                Gui = (item, context) => item.URLType = (BGLiveUpdateUrlTypeEnum) EditorGUILayout.EnumPopup(item.URLType, BGStyle.CellPopup, context.Options),
                GetWidth = () => formatWidth,
                SetWidth = f => formatWidth = f
            });

            Add(new Column("Meta")
            {
                Gui = (item, context) =>
                {
                    // Index 0 is the "[NotSet]" placeholder, so each meta sits at its list index
                    // plus one; for example, metas [A, B] give the options [NotSet, A, B], and B
                    // is option 2.
                    var metaNames = new List<string>(metas.Count + 1) {"[NotSet]"};
                    metaNames.AddRange(metas.ConvertAll(meta => meta.Name));

                    var selected = 0;
                    // A stored id that is empty, unknown to the repo or missing from the snapshot
                    // leaves the selection at 0, so it is shown as not set.
                    if (!string.IsNullOrEmpty(item.MetaId))
                    {
                        var id = BGId.Parse(item.MetaId);
                        var meta = BGRepo.I.GetMeta(id);
                        if (meta != null)
                        {
                            var indexOf = metas.IndexOf(meta);
                            if (indexOf != -1) selected = indexOf + 1;
                        }
                    }

                    var newSelected = EditorGUILayout.Popup(selected, metaNames.ToArray(), BGStyle.CellPopup, context.Options);
                    // Writing only on change means a MetaId that cannot be resolved is left
                    // untouched while the popup merely shows it as not set.
                    if (selected != newSelected)
                    {
                        // Option 0 clears the link; any other option drops the placeholder offset,
                        // so option 2 maps to metas[1].
                        if (newSelected == 0) item.MetaId = null;
                        else item.MetaId = metas[newSelected - 1].Id.ToString();
                    }
                },
                GetWidth = () => metaWidth,
                SetWidth = f => metaWidth = f
            });

            Add(new Column("HTTP method")
            {
                Gui = (url, context) => url.HttpMethod = (BGLiveUpdateHttpMethodEnum)EditorGUILayout.EnumPopup(url.HttpMethod, BGStyle.CellPopup, context.Options),
                GetWidth = () => methodWidth,
                SetWidth = f => methodWidth = f
            });

            Add(new ColumnWithButton("HTTP parameters", () => BGStyle.CellButtonLB, url =>
                {
                    // A null parameter collection is shown as "[0]", the same as an empty one.
                    var count = url.HttpParameters?.Count.ToString() ?? "0";
                    return "[" + count + "]";
                }, url =>
                {
                    // A new parameters table is built for each click and drawn inside a 400 by 300
                    // popup.
                    var view = new BGLiveUpdateHttpParametersTable(url);
                    BGPopup.Popup("HTTP parameters", 400, 300, _ => view.Gui());
                })
            {
                GetWidth = () => httpParamsWidth,
                SetWidth = w => httpParamsWidth = w,
                Tooltip = () => "HTTP parameters for HTTP request (disabled for Default HTTP method)",
                IsDisabled = url => url.HttpMethod == BGLiveUpdateHttpMethodEnum.Default
            });
            Add(new ColumnWithButton("HTTP headers", () => BGStyle.CellButtonLB, url =>
                {
                    var count = url.HttpHeaders?.Count.ToString() ?? "0";
                    return "[" + count + "]";
                }, url =>
                {
                    var view = new BGLiveUpdateHttpHeadersTable(url);
                    BGPopup.Popup("HTTP headers", 400, 300, _ => view.Gui());
                })
            {
                GetWidth = () => httpHeadersWidth,
                SetWidth = w => httpHeadersWidth = w,
                Tooltip = () => "HTTP headers for HTTP request (disabled for Default HTTP method)",
                IsDisabled = url => url.HttpMethod == BGLiveUpdateHttpMethodEnum.Default
            });

            Add(new ColumnWithButton("D", () => BGStyle.ButtonDelete, field => "", item =>
                {
                    // The row is removed by its position in the list. ExitGUI then ends this GUI
                    // pass so the remaining rows are not laid out from a list that has just
                    // changed.
                    urls.DeleteUrl(urls.urls.IndexOf(item));
                    GUIUtility.ExitGUI();
                })
                {
                    // Width equals the minimum row height, which gives a square delete button.
                    GetWidth = () => BGEditorUtility.MinRowHeight
                }
            );


            // Adding also ends the GUI pass, for the same reason as deleting a row.
            OnAdd = () =>
            {
                urls.AddUrl();
                GUIUtility.ExitGUI();
            };

            // The provider returns the live list rather than a copy, so additions and deletions
            // show on the next draw.
            Provider = () => urls.urls;
        }

        /// <summary>
        /// Default column widths in pixels, updated through SetWidth when the user resizes a
        /// column.
        /// </summary>
        private float urlWidth = 200;
        private float formatWidth = 100;
        private float metaWidth = 100;
        private float httpParamsWidth = 110;
        private float httpHeadersWidth = 100;
        private float methodWidth = 100;

        private readonly List<BGMetaEntity> metas = new List<BGMetaEntity>();
    }
}
