/*
 * Draws the inspector pane for a Google Sheets data source. It is a tabbed view whose tabs edit
 * the connection settings and the number formats, show a read-only JSON view, and edit the name,
 * row, reference and disabled sync configs. Each edit is written straight into the data source
 * taken from model and announced with BGSettingsEditor.FireChange. The tabs and their closures are
 * built on the first Gui call and reused after that. For OAuth the pane runs the token flow: it
 * picks either the redirect window or the paste-in window, depending on which refresh token
 * service the data source creates. GetInfo backs the connection check and the locale request.
 */
using System;
using System.Globalization;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    [BGPaneDs.DS(DataSourceType = typeof(BGDsGoogleSheets))]
    public class BGPaneDsGoogleSheets : BGPaneDs
    {
        /// <summary>
        /// Stays null until the first Gui call builds it; the closures inside keep the data source
        /// that was current at that moment.
        /// </summary>
        private BGTabbedViewCompact tabbedView;

        private readonly BGSyncNameMapConfigEditor nameMapConfigEditor =
            new BGSyncNameMapConfigEditor(true);

        private readonly BGSyncIdConfigEditor idConfigEditor = new BGSyncIdConfigEditor(true);
        private readonly BGSyncRelationsConfigEditor relationsEditor = new BGSyncRelationsConfigEditor(true);

        private BGButtonGroup dataSourceTypeButtonGroup;
        /// <summary>
        /// Created together with tabbedView, because it needs the data source's DisabledConfig,
        /// which is only at hand inside Gui.
        /// </summary>
        private BGSyncDisabledConfigEditor disabledConfigEditor;

        /// <summary>
        /// Built lazily on first read. The buttons are matched by position: the selected index is
        /// cast to DataSourceTypeEnum, and the enum is cast back to an index for drawing. So button
        /// 0 to 3 stand for the enum values 0 to 3, and the order of the buttons must follow the
        /// enum.
        /// </summary>
        public BGButtonGroup DataSourceTypeButtonGroup
        {
            get
            {
                if (dataSourceTypeButtonGroup != null) return dataSourceTypeButtonGroup;

                //create it
                dataSourceTypeButtonGroup =
                    new BGButtonGroup(
                        new GUIContent("DataSource Type",
                            "Each type uses it's own parameters to access GoogleSheets API"),
                        150,
                        new[]
                        {
                            new GUIContent("OAuth 2.0", "Read/Write access to public/private spreadsheets"),
                            new GUIContent("Service", "Read/Write access to public/private spreadsheets when permission is given"),
                            new GUIContent("API Key", "Read only access to public spreadsheets"),
                            new GUIContent("Anonymous", "Read only access to public spreadsheets")
                        },
                        new[] {120, 120, 120, 120},
                        () =>
                        {
                            // Runs when the selection changes. By then the property returns the
                            // group that already exists, so reading Current here builds nothing
                            // new.
                            var ds = (BGDsGoogleSheets) model.DataSource;
                            ds.DataSourceType = (BGDsGoogleSheets.DataSourceTypeEnum) DataSourceTypeButtonGroup.Current;
                            BGSettingsEditor.FireChange();
                        }
                    );


                return dataSourceTypeButtonGroup;
            }
        }

        public override void Gui()
        {
            // The cast expects model.DataSource to be a BGDsGoogleSheets; any other type throws
            // InvalidCastException here.
            var ds = (BGDsGoogleSheets) model.DataSource;
            if (tabbedView == null)
            {
                // When the data source has no DisabledConfig, a new one is created and stored on
                // it, so the editor always gets a config object.
                disabledConfigEditor = new BGSyncDisabledConfigEditor(
                    ds.DisabledConfig ?? (ds.DisabledConfig = new BGSyncDisabledConfig()),
                    BGSettingsEditor.FireChange);
                // The seven tab titles and the seven views pair up by position, so a new tab must
                // go into both arrays at the same place.
                tabbedView = new BGTabbedViewCompact(
                    new[] { "Main", "Misc", "JSON view", "Names mappings", "Rows mappings", "References", "Disabled config" },
                    new BGView[]
                    {
                        //main
                        new BGScrollView.DefaultScrollView(() =>
                        {
                            // The stored type is passed in as the selected index on every pass.
                            DataSourceTypeButtonGroup.Gui((int) ds.DataSourceType);
                            // Only the fields that the chosen type needs are drawn. Values entered
                            // under another type stay stored on the data source and are only
                            // hidden.
                            switch (ds.DataSourceType)
                            {
                                case BGDsGoogleSheets.DataSourceTypeEnum.OAth2:
                                    BGSettingsEditor.TextField("Client Id", ds.ClientId,
                                        s => ds.ClientId = s);
                                    BGSettingsEditor.TextField("Client secret", ds.ClientSecret,
                                        s => ds.ClientSecret = s);
                                    BGSettingsEditor.TextField("Application name", ds.ApplicationName,
                                        s => ds.ApplicationName = s);
                                    break;
                                case BGDsGoogleSheets.DataSourceTypeEnum.ServiceAccount:
                                    BGSettingsEditor.TextField("Client email", ds.ClientEmail,
                                        s => ds.ClientEmail = s);
                                    BGEditorUtility.Horizontal(() =>
                                    {
                                        GUILayout.Label("Private Key", BGStyle.Editor_label,
                                            GUILayout.Width(146));

                                        BGEditorUtility.Vertical(() =>
                                        {
                                            // Copying is refused when the key is empty, so the
                                            // clipboard is not overwritten with nothing.
                                            if (BGEditorUtility.Button("Copy", 42))
                                            {
                                                BGEditorUtility.ExitIf(string.IsNullOrEmpty(ds.PrivateKey),
                                                    "Nothing to copy: your private key is empty!");

                                                BGEditorUtility.CopyToClipboard(ds.PrivateKey);
                                            }

                                            if (BGEditorUtility.Button("Paste", 42))
                                            {
                                                string clipboardValue = BGEditorUtility.GetClipboardValue();
                                                BGEditorUtility.ExitIf(string.IsNullOrEmpty(clipboardValue),
                                                    "Nothing to paste: your clipboard is empty!");

                                                // The clipboard text replaces the stored key as a
                                                // whole; an empty clipboard was turned away above.
                                                ds.PrivateKey = clipboardValue;

                                                // The two-character sequence backslash plus n
                                                // becomes a real line break, so a pasted key "a\nb"
                                                // written with escaped breaks becomes two lines "a"
                                                // and "b".
                                                if (!string.IsNullOrEmpty(ds.PrivateKey))
                                                    ds.PrivateKey = ds.PrivateKey.Replace("\\n", "\n");
                                                BGSettingsEditor.FireChange();
                                            }

                                            if (BGEditorUtility.Button("Clear", 42))
                                            {
                                                // Clear stores an empty string, not null; the Copy
                                                // button treats both alike.
                                                ds.PrivateKey = "";
                                                BGSettingsEditor.FireChange();
                                            }
                                        }, GUILayout.Width(44));

                                        // The area is disabled so the key can only change through
                                        // Paste and Clear. GUI.enabled is restored right after it,
                                        // so the rest of the pane stays editable.
                                        GUI.enabled = false;
                                        string privateKey = EditorGUILayout.TextArea(ds.PrivateKey,
                                            BGStyle.Editor_textArea, GUILayout.Height(60)
                                        );
                                        GUI.enabled = true;


                                    });

                                    break;
                                case BGDsGoogleSheets.DataSourceTypeEnum.ApiKey:
                                    BGSettingsEditor.TextField("API Key", ds.APIKey, s => ds.APIKey = s);
                                    break;

                                case BGDsGoogleSheets.DataSourceTypeEnum.Anonymous:
                                    break;
                                default:
                                    // An enum value with no case here stops drawing with an
                                    // exception instead of silently showing no fields.
                                    throw new ArgumentOutOfRangeException("ds.DataSourceType");
                            }

                            BGEditorUtility.Horizontal(() =>
                            {
                                BGSettingsEditor.TextField("Spreadsheet ID", ds.SpreadSheetId,
                                    s => ds.SpreadSheetId = s);

                                // The ID parsed from a URL is stored and announced exactly like a
                                // typed edit.
                                GetFromUrlButton(result =>
                                {
                                    ds.SpreadSheetId = result;
                                    BGSettingsEditor.FireChange();
                                });

                                if (BGEditorUtility.Button(
                                    new GUIContent("How to get ID value?", "Open help page in your browser"),
                                    140))
                                    Application.OpenURL(
                                        "https://developers.google.com/sheets/api/guides/concepts#spreadsheet_id");


                                // Open is disabled while the ID is empty, since the URL is built
                                // by inserting the ID between the spreadsheet path and "/view".
                                using (BGUsingEditor.DisableGUI(string.IsNullOrEmpty(ds.SpreadSheetId)))
                                {
                                    if (BGEditorUtility.Button(
                                        new GUIContent("Open", "Open spreadsheet in your browser"),
                                        50)) Application.OpenURL("https://docs.google.com/spreadsheets/d/" + ds.SpreadSheetId + "/view");
                                }
                            });

                            // A second switch on the same type draws the part below the
                            // spreadsheet ID row: the token tools for OAuth and a help note for
                            // the other types.
                            switch (ds.DataSourceType)
                            {
                                case BGDsGoogleSheets.DataSourceTypeEnum.OAth2:
                                    BGEditorUtility.Horizontal(() =>
                                    {
                                        BGEditorUtility.Label("Tokens", 80);

                                        BGEditorUtility.Vertical(BGStyle.Pane, () =>
                                        {
                                            BGSettingsEditor.TextField("Token", ds.AccessToken,
                                                s => ds.AccessToken = s);
                                            BGSettingsEditor.TextField("Refresh Token", ds.RefreshToken,
                                                s => ds.RefreshToken = s);
                                        });
                                        if (GUILayout.Button("Get new tokens", BGStyle.Button,
                                            GUILayout.Width(110)))
                                        {
                                            // All four values are checked before any service is
                                            // created; each check names the field that is missing.
                                            BGEditorUtility.ExitIf(string.IsNullOrEmpty(ds.ClientId),
                                                "Client Id is a required field");
                                            BGEditorUtility.ExitIf(string.IsNullOrEmpty(ds.ClientSecret),
                                                "Client secret is a required field");
                                            BGEditorUtility.ExitIf(string.IsNullOrEmpty(ds.ApplicationName),
                                                "Application name is a required field");
                                            BGEditorUtility.ExitIf(string.IsNullOrEmpty(ds.SpreadSheetId),
                                                "SpreadSheet id is a required field");


                                            // If creating the service throws, the exception goes
                                            // to the console and its message goes to
                                            // BGEditorUtility.Exit.
                                            BGGoogleSheetRefreshTokenServiceI refreshTokenService = null;
                                            try
                                            {
                                                refreshTokenService = ds.TryToCreateService()
                                                    .CreateRefreshTokenService();
                                            }
                                            catch (Exception e)
                                            {
                                                Debug.LogException(e);
                                                BGEditorUtility.Exit(e.Message);
                                            }


                                            // A service that implements the V2 interface uses the
                                            // redirect window. That window receives the code on a
                                            // local port, and the port goes back into Exchange
                                            // together with the code.
                                            if (refreshTokenService is BGGoogleSheetRefreshTokenServiceIV2
                                                serviceV2)
                                            {
                                                BGOath2WindowRedirect.ShowUp(serviceV2, (token, port) =>
                                                {
                                                    BGEditorUtility.CatchException(() =>
                                                    {
                                                        // Exchange writes the new tokens straight into the
                                                        // data source fields through out parameters, and
                                                        // only after that is the change fired.
                                                        serviceV2.Exchange(port, token, out ds.AccessToken,
                                                            out ds.RefreshToken);
                                                        BGSettingsEditor.FireChange();
                                                    }, null, null, true);
                                                });
                                                
                                                // Returning here keeps the browser-and-paste flow
                                                // below from also starting for a V2 service.
                                                return;
                                            }
                                            
                                            // open browser with the refresh token request
                                            Application.OpenURL(refreshTokenService.Url);
                                            // request oath token
                                            BGOath2WindowOOB.ShowUp(token =>
                                            {
                                                // This Exchange takes only the pasted code, with no
                                                // port, and fills the same two token fields.
                                                BGEditorUtility.CatchException(() =>
                                                {
                                                    // use refresh token service to retrieve a fresh access token
                                                    refreshTokenService.Exchange(token, out ds.AccessToken,
                                                        out ds.RefreshToken);
                                                    BGSettingsEditor.FireChange();
                                                }, null, null, true);
                                            });
                                        }
                                    });
                                    break;

                                case BGDsGoogleSheets.DataSourceTypeEnum.ServiceAccount:
                                    // The other types have no token step, so they only get a note
                                    // on what they can access.
                                    BGEditorUtility.HelpBox(
                                        "This DataSource type requires permission to be added to spreadsheet (using email)");
                                    break;
                                case BGDsGoogleSheets.DataSourceTypeEnum.ApiKey:
                                    BGEditorUtility.HelpBox(
                                        "This DataSource type is 1) readonly 2) can not access private spreadsheets");
                                    break;
                                case BGDsGoogleSheets.DataSourceTypeEnum.Anonymous:
                                    BGEditorUtility.HelpBox(
                                        "This DataSource type is 1) readonly 2) can not access private spreadsheets 3) do not have access to raw/input values");
                                    break;
                                default:
                                    throw new ArgumentOutOfRangeException("ds.DataSourceType");
                            }

                            BGEditorUtility.Horizontal(() =>
                            {
                                BGEditorUtility.Label("Utilities:", (int) EditorGUIUtility.labelWidth);

                                // Both utilities need a spreadsheet ID, so they stay disabled
                                // while the ID is empty.
                                using (BGUsingEditor.DisableGUI(string.IsNullOrEmpty(ds.SpreadSheetId)))
                                {
                                    if (BGEditorUtility.Button("Data structure extraction wizard", 220))
                                        BGImportStructureWizard.Open(null, ds);
                                    if (BGEditorUtility.Button("Check connection", 140))
                                    {
                                        try
                                        {
                                            // Anonymous is rejected before any request; the thrown
                                            // message lands in the same catch and is shown like
                                            // any other failure.
                                            if (ds.DataSourceType == BGDsGoogleSheets.DataSourceTypeEnum.Anonymous)
                                                throw new Exception(
                                                    "This utility does not support Anonymous data source type");
                                            // GetInfo throws at every failed step, so reaching
                                            // this line means the spreadsheet was found and its
                                            // name can be shown.
                                            BGEditorUtility.ShowInfo(
                                                "Connection ok. Found spreadsheet: " + GetInfo().name);
                                        }
                                        catch (Exception e)
                                        {
                                            BGEditorUtility.ShowInfo("Error: " + e.Message);
                                        }
                                    }
                                }
                            });
                        }),
                        //misc
                        new BGView.DefaultView(() =>
                        {
                            BGEditorUtility.Horizontal(() =>
                            {
                                BGEditorUtility.Label(new GUIContent("Number format for import",
                                    "It affects how numbers are parsed while data importing"));
                                //read format
                                var readFormat = (BGDsGoogleSheets.ReadFormatEnum) EditorGUILayout.EnumPopup(
                                    ds.ReadFormat,
                                    BGStyle.Editor_MiniPopup, GUILayout.Width(180));
                                // EditorGUILayout.EnumPopup returns the current value on every
                                // pass, so only a real change is written back and fires
                                // FireChange.
                                if (readFormat != ds.ReadFormat)
                                {
                                    ds.ReadFormat = readFormat;
                                    BGSettingsEditor.FireChange();
                                }

                                // The switch reads the value after any update above, so the
                                // preview at once follows the newly chosen format.
                                switch (ds.ReadFormat)
                                {
                                    case BGDsGoogleSheets.ReadFormatEnum.SystemDefault:
                                        // SystemDefault previews the culture of the running editor
                                        // process.
                                        ShowCulture(CultureInfo.CurrentCulture);
                                        break;
                                    case BGDsGoogleSheets.ReadFormatEnum.InvariantCulture:
                                        ShowCulture(CultureInfo.InvariantCulture);
                                        break;
                                    case BGDsGoogleSheets.ReadFormatEnum.Specific:
                                        BGEditorUtility.Label(
                                            new GUIContent("Culture", "Valid C# CultureInfo identifier"),
                                            GUILayout.Width(60));
                                        string currentName = EditorGUILayout.TextField(ds.ReadFormatCountry,
                                            BGStyle.Editor_textField,
                                            GUILayout.Width(60));
                                        // The culture name is written back only when the typed
                                        // text differs from the stored one.
                                        if (currentName != ds.ReadFormatCountry)
                                        {
                                            ds.ReadFormatCountry = currentName;
                                            BGSettingsEditor.FireChange();
                                        }

                                        if (BGEditorUtility.Button("Help", 40))
                                            Application.OpenURL(
                                                "https://learn.microsoft.com/en-us/dotnet/api/system.globalization.cultureinfo?view=net-7.0#CultureNames");

                                        try
                                        {
                                            // CultureInfo's constructor throws for an unknown name
                                            // or for null. The catch turns that into a red note,
                                            // so a half-typed name doesn't break the pane.
                                            ShowCulture(new CultureInfo(ds.ReadFormatCountry));
                                        }
                                        catch (Exception)
                                        {
                                            GUILayout.Label(
                                                "[" + ds.ReadFormatCountry +
                                                "] code is not a valid CultureInfo identifier",
                                                new GUIStyle(BGStyle.Editor_label)
                                                    {normal = {textColor = Color.red}});
                                        }


                                        break;
                                    case BGDsGoogleSheets.ReadFormatEnum.GoogleSheetLocale:
                                        // With this format the locale is only known by asking the
                                        // spreadsheet, so a Request button is drawn instead of a
                                        // preview.
                                        ShowRequestLocale();
                                        break;
                                    default:
                                        throw new ArgumentOutOfRangeException();
                                }

                                GUILayout.FlexibleSpace();
                            });

                            BGEditorUtility.Horizontal(() =>
                            {
                                BGEditorUtility.Label(new GUIContent("Number format for export",
                                    "It affects how numbers are constructed while data exporting"));
                                //write format
                                var readFormat = (BGDsGoogleSheets.WriteFormatEnum) EditorGUILayout.EnumPopup(
                                    ds.WriteFormat,
                                    BGStyle.Editor_MiniPopup, GUILayout.Width(180));
                                // Same write-back-on-change pattern as the import format, applied
                                // to WriteFormat.
                                if (readFormat != ds.WriteFormat)
                                {
                                    ds.WriteFormat = readFormat;
                                    BGSettingsEditor.FireChange();
                                }

                                // The export cases mirror the import ones, each with its own
                                // preview or culture field.
                                switch (ds.WriteFormat)
                                {
                                    case BGDsGoogleSheets.WriteFormatEnum.InvariantCulture:
                                        ShowCulture(CultureInfo.InvariantCulture);
                                        break;
                                    case BGDsGoogleSheets.WriteFormatEnum.SystemDefault:
                                        ShowCulture(CultureInfo.CurrentCulture);
                                        break;
                                    case BGDsGoogleSheets.WriteFormatEnum.Specific:
                                        BGEditorUtility.Label(
                                            new GUIContent("Country", "Valid C# CultureInfo identifier"),
                                            GUILayout.Width(60));
                                        string currentName = EditorGUILayout.TextField(ds.WriteFormatCountry,
                                            BGStyle.Editor_textField,
                                            GUILayout.Width(60));
                                        if (currentName != ds.WriteFormatCountry)
                                        {
                                            ds.WriteFormatCountry = currentName;
                                            BGSettingsEditor.FireChange();
                                        }

                                        if (BGEditorUtility.Button("Help", 40))
                                            Application.OpenURL(
                                                "https://learn.microsoft.com/en-us/dotnet/api/system.globalization.cultureinfo?view=net-7.0#CultureNames");

                                        try
                                        {
                                            // As on the import side, an invalid culture name is
                                            // caught and shown as a red note.
                                            ShowCulture(new CultureInfo(ds.WriteFormatCountry));
                                        }
                                        catch (Exception)
                                        {
                                            GUILayout.Label(
                                                "[" + ds.WriteFormatCountry +
                                                "] code is not a valid CultureInfo identifier",
                                                new GUIStyle(BGStyle.Editor_label)
                                                    {normal = {textColor = Color.red}});
                                        }

                                        break;
                                    case BGDsGoogleSheets.WriteFormatEnum.GoogleSheetLocale:
                                        ShowRequestLocale();
                                        break;
                                    default:
                                        throw new ArgumentOutOfRangeException();
                                }

                                GUILayout.FlexibleSpace();
                            });
                        }),

                        //json
                        GetJsonView(ds),
                        //names 
                        new BGView.DefaultView(() =>
                        {
                            // When mapping is enabled but no config exists yet, an empty one is
                            // created so the editor has an object to edit. While mapping is
                            // disabled, the config may stay null.
                            if (ds.NameMapConfigEnabled && ds.NameMapConfig == null)
                                ds.NameMapConfig = new BGSyncNameMapConfig();
                            // The callback only flips the enabled flag; edits inside the config
                            // are left to the name map editor.
                            nameMapConfigEditor.Gui(ds.NameMapConfig, ds.NameMapConfigEnabled,
                                b =>
                                {
                                    ds.NameMapConfigEnabled = b;
                                    BGSettingsEditor.FireChange();
                                });
                        }),

                        //ids
                        new BGView.DefaultView(() =>
                        {
                            // Same toggle pattern as the names tab, for the row ID config.
                            idConfigEditor.Gui(ds.IdConfig, ds.IdConfigEnabled,
                                b =>
                                {
                                    ds.IdConfigEnabled = b;
                                    BGSettingsEditor.FireChange();
                                });
                        }),
                        //Relations
                        new BGView.DefaultView(() =>
                        {
                            // The relations editor also receives IdConfig, next to its own config
                            // and flag.
                            relationsEditor.Gui(ds.RelationsConfig, ds.IdConfig, ds.RelationsConfigEnabled,
                                b =>
                                {
                                    ds.RelationsConfigEnabled = b;
                                    BGSettingsEditor.FireChange();
                                    // Unlike the other toggles, this one also calls ExitGui after
                                    // firing the change.
                                    BGEditorUtility.ExitGui();
                                });
                        }),
                        //disabled
                        new BGView.DefaultView(() =>
                        {
                            // This editor was given the config and the change callback when it was
                            // built, so it draws with no arguments.
                            disabledConfigEditor.Gui();
                        })
                    }) {ExpandHeight = true}; //tabbedView
            }

            //tabbed
            GUILayout.Space(6);
            // Built once above and drawn on every pass; the spacing keeps it apart from whatever
            // is drawn above the pane.
            tabbedView.Gui();
        }

        /// <summary>
        /// The data source's settings as the JSON text they are saved in, read-only, with a button to copy it.
        /// </summary>
        private static BGView GetJsonView(BGDsGoogleSheets ds)
        {
            return new BGScrollView.DefaultScrollView(() =>
            {
                // The JSON is rebuilt from the data source on every repaint, so it reflects edits
                // made in the other tabs right away.
                var json = ds.ConfigToString();
                if (BGEditorUtility.Button("Copy to clipboard", 140)) BGEditorUtility.CopyToClipboard(json);
                // The text area is disabled, so the JSON can be selected and viewed but not edited
                // here.
                using (BGUsingEditor.DisableGUI(true)) EditorGUILayout.TextArea(json, BGStyle.Editor_textArea, GUILayout.ExpandHeight(true));
            }, false, false);
        }

        /// <summary>
        /// Returns at once unless the Request button was pressed on this pass. A failure at any
        /// step of GetInfo is shown as "Error: " followed by its message.
        /// </summary>
        private void ShowRequestLocale()
        {
            if (!BGEditorUtility.Button(
                new GUIContent("Request",
                    "If data source is set up properly, you can request GoogleSheet to learn which locale is currently used." +
                    "Alternatively, you can learn which locale is used using Google Sheets GUI File->Settings->Locale")))
                return;
            try
            {
                BGEditorUtility.ShowInfo("Current locale is : " + GetInfo().locale);
            }
            catch (Exception ex)
            {
                BGEditorUtility.ShowInfo("Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Fetches the spreadsheet info in three checked steps: the data source must have a
        /// service, the service must also be a BGGoogleSheetSpreadsheetInfoProvider, and the
        /// provider must return info. The first step that fails throws with its own message, so
        /// callers need only one catch.
        /// </summary>
        private BGSpreadsheetInfo GetInfo()
        {
            var ds = (BGDsGoogleSheets) model.DataSource;
            var service = ds.Service;
            if (service == null) throw new Exception("Can not initialize GoogleSheet service");

            var provider = service as BGGoogleSheetSpreadsheetInfoProvider;
            if (provider == null) throw new Exception("Google Sheets plugin is outdated, upgrade to version 1.8 or higher");

            var info = provider.GetInfo();
            if (info == null) throw new Exception("Unable to find spreadsheet");
            return info;
        }


        /// <summary>
        /// Shows the culture's display name and 1000.12 formatted by it. For example, the invariant
        /// culture gives 1000.12, and a culture with a comma decimal separator gives 1000,12.
        /// </summary>
        private static void ShowCulture(CultureInfo culture)
        {
            BGEditorUtility.Label(culture.DisplayName + ", 1000.12=" + 1000.12f.ToString(culture));
        }

        /// <summary>
        /// Draws the "Get from URL" button, and on a press opens a popup that pulls the spreadsheet
        /// ID out of a pasted URL and passes it to setter.
        /// </summary>
        public static void GetFromUrlButton(Action<string> setter)
        {
            if (!BGEditorUtility.Button(
                new GUIContent("Get from URL",
                    "Click to open utility popup: Copy paste URL from your browser to find spreadsheet ID"),
                100)) return;

            // The popup closure captures this local variable, so the typed URL survives the
            // popup's repaints.
            string url = string.Empty;
            

            BGPopup.Popup("Retrieve Google Sheet ID from URL", 700, 200, popup =>
            {
                BGEditorUtility.HelpBox(
                    "Open target spreadsheet in your browser, copy/paste URL to field below and press 'Parse' button to retrieve Spreadsheet ID. URL example: https://docs.google.com/spreadsheets/d/1ExampleSpreadsheetId0123456789abcdefGHIJ/edit");

                BGEditorUtility.Horizontal(() =>
                {
                    using (BGUsingEditor.LabelWidth(60))
                        BGEditorUtility.TextField("URL", url, s => url = s);
                    if (BGEditorUtility.Button("Parse", 60))
                    {
                        BGEditorUtility.ExitIf(string.IsNullOrEmpty(url), "URL field is empty");

                        // Parses the ID. For a URL ending in "/d/ABC/edit", "/d/" is found, the
                        // text after it is "ABC/edit", and the part before the next slash, "ABC",
                        // becomes the ID.
                        int index = url.IndexOf("/d/", StringComparison.Ordinal);
                        BGEditorUtility.ExitIf(index == -1, "Invalid URL: " + url +
                                      ". Correct URL example: https://docs.google.com/spreadsheets/d/1ExampleSpreadsheetId0123456789abcdefGHIJ/edit");

                        // Adding 3 skips the three characters of "/d/" itself.
                        var result = url.Substring(index + 3);
                        int endIndex = result.IndexOf("/", StringComparison.Ordinal);

                        // A URL with nothing after the ID, such as one ending in "/d/ABC", has no
                        // further slash, so the whole rest is used.
                        result = endIndex == -1 ? result : result.Substring(0, endIndex);
                        setter(result);
                        // The popup closes only after a successful parse; an empty or unmatched
                        // URL leaves it open.
                        popup.Close();
                    }
                });
            });
        }
    }
}
