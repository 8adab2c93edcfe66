/*
 * Draws the welcome screen shown when no database is found, centred in a fixed 600 by 300 box over
 * a tiled background. A two-value state picks the page that GuiInternal draws, either the landing
 * page or the create-new page. Each page switch sets the new state at once and also stores a
 * BGWizardTransition, which draws instead of either page until it has ended and is cleared on a
 * repaint event. The create-new page hands its form to a lazily created BGPaneSettingsMain. When
 * the create button is pressed with the wizard toggle on, it opens the import wizard through
 * reflection. All fields are static, so the page, the pane and the toggle survive between calls.
 */
using System;
using BansheeGz.BGDatabase;
using JetBrains.Annotations;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    [UsedImplicitly]
    public static class BGLandingPage
    {
        private const int Width = 600;
        private const int Height = 300;
        /// <summary>
        /// Resolved by name once, when the class is first used; when the type cannot be found this
        /// is null and the wizard toggle is not drawn.
        /// </summary>
        private static readonly Type wizardType = BGUtil.GetType("BansheeGz.BGDatabase.Editor.BGImportStructureWizard");
        /// <summary>
        /// Starts as LandingPage, the first enum member.
        /// </summary>
        private static StateEnum state;
        /// <summary>
        /// Non-null while a page switch is animating; GuiInternal then draws only the transition.
        /// </summary>
        private static BGWizardTransition transition;
        private static BGPaneSettingsMain createNewPane;
        /// <summary>
        /// Kept in a field because GUILayout.Toggle returns the new value each frame and does not
        /// store it.
        /// </summary>
        private static bool enableWizard;

        public static void Gui()
        {
            BGEditorUtility.Horizontal(() =>
            {
                GUILayout.FlexibleSpace();
                BGEditorUtility.Vertical("Box", () =>
                {
                    BGEditorUtility.WindowLayout("Welcome to BGDatabase", () =>
                    {
                        BGEditorUtility.Horizontal(() =>
                        {
                            // A 1-pixel-wide rect that stretches vertically, used only to measure
                            // the height the background should cover.
                            Rect heightRect = GUILayoutUtility.GetRect(0, 1, new GUIStyle {stretchHeight = true}, GUILayout.Width(1));
                            BGEditorUtility.Vertical(() =>
                            {
                                // A 1-pixel-tall rect that stretches horizontally, used only to
                                // measure the width.
                                Rect bgRect = GUILayoutUtility.GetRect(1, 0, new GUIStyle {stretchWidth = true}, GUILayout.Height(1));
                                // Layout rects hold real sizes only during repaint, so the
                                // background is drawn only then.
                                if (BGEditorUtility.EventIsRepaint)
                                {
                                    float width = bgRect.width;
                                    float height = heightRect.height;
                                    Texture2D texture = BGBinaryResources.LandingBackground.Texture;
                                    int size = texture.width;
                                    // Texture coordinates are the area divided by the texture
                                    // width, which is used for both axes, so the image repeats
                                    // rather than stretches. For example, a 600 by 250 area with a
                                    // 100 pixel texture gives coordinates 6 by 2.5.
                                    GUI.DrawTextureWithTexCoords(new Rect(bgRect.x, bgRect.y, width, height), texture,
                                        new Rect(0, 0, width / size, height / size));
                                }
                                GuiInternal();
                            });
                        });
                    });
                }, GUILayout.Width(Width), GUILayout.Height(Height));
                GUILayout.FlexibleSpace();
            });
        }

        private static void GuiInternal()
        {
            if (transition != null)
            {
                transition.Gui();
                // The transition is dropped only on a repaint event, so the layout and repaint
                // passes of one frame draw the same controls.
                if (transition.Ended && BGEditorUtility.EventIsRepaint)
                {
                    transition = null;
                    BGEditorUtility.ExitGui(); //hack - bring in line activations back (unity bug)
                }
            }
            else
            {
                switch (state)
                {
                    case StateEnum.LandingPage:
                        StartPage();
                        break;
                    case StateEnum.CreateNewPage:
                        CreateNewPage();
                        break;
                    default:
                        // Only the two enum values are handled; any other value throws.
                        throw new ArgumentOutOfRangeException("state");
                }
            }
        }

        private static void StartPage()
        {
            BGEditorUtility.Vertical(() =>
            {
                BGEditorUtility.Horizontal(() =>
                {
                    GUILayout.FlexibleSpace();
                    Texture2D title = BGBinaryResources.LandingTitle.Texture;
                    GUILayout.Label(title);
                    GUILayout.FlexibleSpace();
                });

                GUILayout.Space(5);
                BGEditorUtility.Horizontal(() =>
                {
                    GUILayout.FlexibleSpace();
                    DownloadButton(BGBinaryResources.Example3D.Texture, "https://www.dbtools.example/Downloads/Example3DBasic");
                    GUILayout.Space(20);
                    DownloadButton(BGBinaryResources.Example2D.Texture, "https://www.dbtools.example/Downloads/Example2DBasic");
                    GUILayout.FlexibleSpace();
                });

                GUILayout.Space(5);
                BGEditorUtility.Horizontal(() =>
                {
                    GUILayout.FlexibleSpace();
                    DownloadButton(BGBinaryResources.ExampleLocalization.Texture, "https://www.dbtools.example/Downloads/ExampleLocalization");
                    GUILayout.Space(20);
                    DownloadButton(BGBinaryResources.ExampleAll.Texture, "https://www.dbtools.example/Downloads");
                    GUILayout.FlexibleSpace();
                });
                GUILayout.FlexibleSpace();

                BGEditorUtility.Horizontal(() => { BGEditorUtility.HelpBox("It looks like there is no database file in your project\r\n" +
                                                                           "1) Press 'Create new database file' button to create new database\r\n" +
                                                                           "2) If you have a database file, put it under Resources or StreamingAssets folder and press 'Reload' button", MessageType.Info); });
                BGEditorUtility.Horizontal(() =>
                {
                    // Asks the window to reload, so a database file placed in the folders named in
                    // the help box can be picked up.
                    Button("Reload", () => BGRepoWindow.Instance.Reload());
                    Button("Create new database file >>", () =>
                    {
                        // Creation is refused while in play mode, and the given message is shown.
                        BGEditorUtility.ExitIf(Application.isPlaying, "Exit playmode before creating database");
                        // The same transition from StartPage to CreateNewPage is built by the Back
                        // button, but with true as the third argument instead of false.
                        transition = new BGWizardTransition(StartPage, CreateNewPage, false, () => Width, BGRepoWindow.Instance);
                        // The state changes at once; the page itself appears only after the
                        // transition ends and GuiInternal stops drawing it.
                        state = StateEnum.CreateNewPage;
                    });
                });
            });
        }

        private static void CreateNewPage()
        {
            // Captured by both closures below: the button callback sets it, CreateNewGui reads the
            // returned value, and it is checked again after the layout finishes.
            bool pressed = false;
            BGEditorUtility.Vertical(() =>
            {
                Button("<< Back", () =>
                {
                    transition = new BGWizardTransition(StartPage, CreateNewPage, true, () => Width, BGRepoWindow.Instance);
                    state = StateEnum.LandingPage;
                });

                // Created on first use and then kept, so values typed into the form persist across
                // frames and page switches.
                if (createNewPane == null) createNewPane = new BGPaneSettingsMain();
                // ReSharper disable once ImplicitlyCapturedClosure
                createNewPane.CreateNewGui(() =>
                {
                    GUILayout.FlexibleSpace();

                    // The toggle is hidden when the wizard type was not found, but enableWizard
                    // keeps whatever value it already had.
                    if (wizardType != null)
                        enableWizard = GUILayout.Toggle(enableWizard, "I want to import data from Excel/GoogleSheets (Advice: run this wizard later from 'Export/Import->Data source' page)", BGStyle.Editor_Toggle);

                    Button(enableWizard ? "Create and open data wizard >>" : "Create >>", () => pressed = true);

                    // Reports the button press back to CreateNewGui from inside its callback.
                    return pressed;
                });
            });

            // The wizard opens only after CreateNewGui has handled the press, and only if the
            // toggle is on.
            if (pressed && enableWizard) OpenWizard();
        }

        private static void OpenWizard()
        {
            // Invokes the wizard type's Open method, picked by its three parameter types, with
            // null for both data source arguments and true for the flag.
            BGPrivate.Invoke(wizardType, "Open", new[] {typeof(BGDsExcel), typeof(BGDsGoogleSheets), typeof(bool)}, new object[] {null, null, true});
        }

        private static void DownloadButton(Texture2D texture, string url)
        {
            const int width = 250;
            const int height = 55;
            // Reserves a fixed 250 by 55 layout rect, shows a link cursor over it, and draws the
            // image as an unstyled button that opens the given address on click.
            Rect rect = GUILayoutUtility.GetRect(width, height);
            EditorGUIUtility.AddCursorRect(rect, MouseCursor.Link);
            if (!GUI.Button(rect, texture, GUIStyle.none)) return;
            Application.OpenURL(url);
        }

        public static void Button(string message, Action action)
        {
            // A new style with font size 17 is built on every call, and the button is 40 pixels
            // high; the action runs only in the event where the click registers.
            if (!GUILayout.Button(message, new GUIStyle(BGStyle.Button) {fontSize = 17}, GUILayout.Height(40))) return;
            action();
        }

        private enum StateEnum
        {
            LandingPage,
            CreateNewPage
        }
    }
}
