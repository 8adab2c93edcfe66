/*
 * Shows a tree of metas with their fields and labels each row. On repaint it paints a square at
 * the right end of each field row that has a coloring setting. Solid-color fields get a one-pixel
 * texture of their color, cached per field id together with the color it was built from; fields in
 * other modes get a shared grey square with a question mark. Gui adds Expand All, Collapse All and
 * Refresh buttons above the tree and rebuilds the tree when drawing throws.
 */
using System;
using System.Collections.Generic;
using BansheeGz.BGDatabase;
using UnityEngine;
using Object = UnityEngine.Object;


namespace BansheeGz.BGDatabase.Editor
{
    public class BGColoringFieldTree : BGTreeViewMeta
    {
        private Texture2D greyTexture;

        /// <summary>
        /// Maps a field id to the color and the texture built from it; a stale entry is detected by
        /// comparing its stored color with the setting's current color.
        /// </summary>
        private readonly Dictionary<BGId, Tuple<Color, Texture2D>> fieldId2Texture = new Dictionary<BGId, Tuple<Color, Texture2D>>();

        public BGColoringFieldTree() : base(new TreeConfig
        {
            IncludeFields = true
        })
        {
        }

        /// <summary>
        /// Meta rows get a plain label; any other object is cast to BGField, so the tree is
        /// expected to hold only these two kinds.
        /// </summary>
        protected override void ItemUi(BGMetaObject obj, GUIStyle guiStyle, bool isCurrent)
        {
            //item
            GUIStyle style = isCurrent ? BGStyle.CellSelected : BGStyle.Cell;

            var meta = obj as BGMetaEntity;
            if (meta != null)
            {
                GUILayout.Label("Meta [" + meta.DisplayName + "] " + meta.Name, style, GUILayout.ExpandWidth(true), GUILayout.Height(BGEditorUtility.MinRowHeight));
                return;
            }

            //field
            BGField field = ((BGField)obj);
            GUILayout.Label("Field: [" + field.DisplayName + "] " + obj.Name, style, GUILayout.ExpandWidth(true), GUILayout.Height(BGEditorUtility.MinRowHeight));

            // Overlays are drawn on repaint only, and after the label, so GetLastRect in
            // DrawSquareOverlay returns the label's rectangle.
            if (BGEditorUtility.EventIsRepaint == false) return;

            BGColoringModelFields metaSetting = BGColoringSettings.Model.GetFieldsSetting(field.MetaId);
            if (metaSetting == null) return;

            BGColoringModelField setting = metaSetting.GetFieldSetting(field.Id);
            if (setting == null) return;

            Texture2D textureTmp;

            string letter = null;

            if (setting.Mode != BGColoringModelField.BGColoringModeEnum.SolidColor)
            {
                textureTmp = BGEditorUtility.Texture1X1(ref greyTexture, () => new Color(0, 0, 0, .2f));
                letter = " ?";
            }
            else
            {
                Tuple<Color, Texture2D> colorTexturePair;
                if (fieldId2Texture.TryGetValue(field.Id, out colorTexturePair))
                {
                    // The same color reuses the cached texture. A changed color, for example red
                    // at .2 alpha edited to blue, destroys the old texture and caches a new one,
                    // so the replaced texture does not linger.
                    if (colorTexturePair.Item1 == setting.Color)
                    {
                        textureTmp = colorTexturePair.Item2;
                    }
                    else
                    {
                        Object.DestroyImmediate(colorTexturePair.Item2);
                        textureTmp = Set(setting, field.Id);
                    }
                }
                else
                {
                    textureTmp = Set(setting, field.Id);
                }
            }
            DrawSquareOverlay(textureTmp, letter);
        }

        /// <summary>
        /// Builds a one-pixel texture of the setting's color and stores it with that color,
        /// overwriting any entry for the field id.
        /// </summary>
        private Texture2D Set(BGColoringModelField settings, BGId fieldId)
        {
            Tuple<Color, Texture2D> pair = Tuple.Create(settings.Color, BGEditorUtility.Texture1X1(settings.Color));
            fieldId2Texture[fieldId] = pair;
            return pair.Item2;
        }

        public override void Gui()
        {
            BGEditorUtility.Horizontal(() =>
            {
                if (GUILayout.Button("Expand All", BGStyle.Button))
                {
                    foreach (BGTreeNode<BGMetaObject> node in Roots) node.Collapsed = false;
                    // ExitGUI throws ExitGUIException to end the current IMGUI pass, so the tree
                    // is laid out again on the next event with the new collapse flags.
                    GUIUtility.ExitGUI();
                }

                if (GUILayout.Button("Collapse All", BGStyle.Button))
                {
                    foreach (BGTreeNode<BGMetaObject> node in Roots) node.Collapsed = true;
                    GUIUtility.ExitGUI();
                }

                if (GUILayout.Button("Refresh", BGStyle.Button))
                {
                    Rebuild();
                }
            });
            try
            {
                base.Gui();
            }
            catch (ExitGUIException)
            {
                throw;
            }
            catch
            {
                // Any other exception rebuilds the tree and ends the pass instead of propagating.
                Rebuild();
                GUIUtility.ExitGUI();
            }
        }

        /// <summary>
        /// Draws a square one row height wide, flush with the right edge of the last laid-out
        /// control, with optional white 18pt text on top; the caller must have just drawn that
        /// control.
        /// </summary>
        internal static void DrawSquareOverlay(Texture2D overlay, string text)
        {
            Rect mainRect = GUILayoutUtility.GetLastRect();
            Rect rect = new Rect(mainRect.xMax - BGEditorUtility.MinRowHeight, mainRect.y, BGEditorUtility.MinRowHeight, BGEditorUtility.MinRowHeight);
            GUI.DrawTexture(rect, overlay);
            if (text != null)
                GUI.Label(rect, text, new GUIStyle
                {
                    fontSize = 18,
                    normal = { textColor = Color.white }
                });
        }
    }
}
