/*
 * Generic Unity editor support for database fields that store an asset as a path string and
 * resolve it through a pluggable asset loader. Edit reads an entity's stored path, loads the asset
 * through Load, and draws either a preview button or a placeholder; pressing it opens a details
 * window drawn by PopupGui. Load checks a shared, time-expiring cache before asking the loader
 * manager. A value changes by drag and drop, by choosing a path in the details window, or by
 * clearing it, and each route writes the path with SetStoredValue and marks the field as updated
 * on the context. Loader selection is shared between the field settings popup and the add-field
 * handler through EditLoader, and the add handler keeps the last used loader in editor
 * preferences.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BansheeGz.BGDatabase.Editor
{
  public abstract class BGFieldManagerUnityAssetA<T> : BGFieldManagerA, BGFieldManagerA.PopupEditorI where T : Object
  {
    /// <summary>
    /// Thresholds read from the largest down by ToStringSize. The first key not above the value
    /// picks the unit and the divisor.
    /// </summary>
    private static readonly KeyValuePair<long, string>[] Size2Label =
    {
        new KeyValuePair<long, string>(1, " Byte")
      , new KeyValuePair<long, string>(2, " Bytes")
      , new KeyValuePair<long, string>(1024L, " KB")
      , new KeyValuePair<long, string>(1048576L, " MB")
      , new KeyValuePair<long, string>(1073741824L, " GB")
      , new KeyValuePair<long, string>(1099511627776L, " TB")
      , new KeyValuePair<long, string>(1125899906842620L, " PB")
      , new KeyValuePair<long, string>(1152921504606850000L, " EB")
    };

    /// <summary>
    /// One cache per closed generic type T, shared by every field manager of that type. It is
    /// filled by Load and emptied whenever its period has elapsed.
    /// </summary>
    protected static readonly CacheForAsset cache = new CacheForAsset();

    public abstract string SupportedFileFormats { get; }


    #region PopupEditorI

    public event Action<object, BGField, BGEntity> OnOpen;

    public void Open(BGField field, BGEntity entity)
    {
      // Subscribers are told before the details window opens. Edit calls this only after the cell
      // button was pressed.
      if (OnOpen != null) OnOpen(this, field, entity);
    }



    public override Action<BGField> GetEditSettings()
    {
      // The returned action draws a settings popup. It edits the field's current loader in place,
      // and swaps in a new loader instance when another loader type is chosen in the dropdown.
      return field =>
      {
        var typed = (BGFieldUnityAssetA<T>) field;

        BGPopup.Popup("Edit loader settings", 500f, 200f, popup =>
        {
          EditLoader(typed.AssetLoader.GetType(), newLoaderType =>
          {
            typed.AssetLoader = BGUtil.Create<BGAssetLoaderA>(newLoaderType, false);
            // A new loader has just replaced the old one. Ending this GUI pass makes the manager
            // lookup and editing below run on the next pass against the new loader type.
            GUIUtility.ExitGUI();
          });
          BGAssetLoaderManagerA.GetManager(typed.AssetLoader.GetType()).Edit(typed.AssetLoader);
          OnConfigEdit(typed);
        });

      };
    }

    /// <summary>
    /// Draws a dropdown of all registered loader types and calls newLoaderAction only when the
    /// selection changes. If current is not in the list, FindIndex gives -1 and nothing is shown
    /// selected, so any pick counts as a change.
    /// </summary>
    public static void EditLoader(Type current, Action<Type> newLoaderAction)
    {
      List<Type> loaders = BGAssetLoaderA.LoaderTypes;
      var list = loaders.ConvertAll(BGAttribute.GetName).ToArray();
      var currentIndex = loaders.FindIndex(type => type == current);
      var newIndex = EditorGUILayout.Popup("Loader", currentIndex, list, BGStyle.Editor_MiniPopup);
      if (newIndex != currentIndex) newLoaderAction.Invoke(loaders[newIndex]);
    }

    protected virtual void OnConfigEdit(BGFieldUnityAssetA<T> typed)
    {
    }

    #endregion


    public override void Edit(BGEntityViewContext context, BGField field, BGEntity entity, BGFieldViewContext fieldContext)
    {
      // The stored value is a path, not the asset. For example, an empty or null path skips
      // loading and yields default, which leads ShowValue to draw the "None" button.
      var assetField = (BGFieldUnityAssetA<T>) field;
      BGAssetLoaderManagerA loaderManager = BGAssetLoaderManagerA.GetShared(assetField.AssetLoader);
      loaderManager.BeforeEdit(assetField.AssetLoader);
      var path = assetField.GetStoredValue(entity.Index);
      var value = !string.IsNullOrEmpty(path) ? Load(loaderManager, assetField.AssetLoader, path) : default;
      var showValue = ShowValue(context, fieldContext, value, loaderManager, path, assetField, entity, out var buttonRect);
      // Dropping an object anywhere on the cell's button rectangle routes it through OnDragValue.
      // The drop area is active whether or not the button was pressed this frame.
      BGEditorUtility.DragArea<Object>(buttonRect, obj => OnDragValue(context, assetField, entity, obj, loaderManager));
      if (!showValue) return;

      // Runs only when the cell button was pressed. It records the entity and field as the latest
      // edit request, raises OnOpen, then shows the details window.
      context.SetLastEditRequestEntityId(entity.Id, field.Id);
      Open(field, entity);
      Popup(context, entity, assetField, value, path, loaderManager);
    }



    protected void Popup(BGEntityViewContext context, BGEntity entity, BGFieldUnityAssetA<T> assetField, T value, string path, BGAssetLoaderManagerA loaderManager)
    {

      var transferFocus = new BGTableFocusController.TransferFocus(true);
      // The window's content callback captures the value and path loaded at the time of the click.
      // It does not reload them, so PopupGui checks for deleted entities or fields first. The
      // window position is saved under the same key used to restore it below.
      var popup = BGPopup.GetPopup("Asset details", popup => PopupGui(context, assetField, entity, value, path, loaderManager, popup, transferFocus), null, w=>BGEditorUtility.SaveWindowPosition(w, "BGZ.D.WPAS"));

      BGEditorUtility.ShowWindowWithPosition(popup, "BGZ.D.WPAS", 600f, 165f);
    }

    protected void PopupGui(BGEntityViewContext context, BGFieldUnityAssetA<T> assetField, BGEntity entity, T value, string path,
      BGAssetLoaderManagerA loaderManager, EditorWindow window, BGTableFocusController.TransferFocus transferFocus)
    {

      // The window can outlive the entity or field it was opened for. In that case only an error
      // box is drawn.
      if (entity == null || entity.IsDeleted || assetField.IsDeleted)
      {
        BGEditorUtility.HelpBox("Window content is outdated", MessageType.Error);
        return;
      }

      // A full path is looked up only when an asset was actually loaded. With no asset, the "Full
      // Path" row falls back to the "Asset can not be found" label.
      var fullPath = value != null ? GetAssetPath(value, path, loaderManager, assetField.AssetLoader) : null;


      BGEditorUtility.Horizontal(() =>
      {

        var rect = GUILayoutUtility.GetRect(150, 150, BGEditorUtility.GetOptions(150, 150));
        if (value != null)
          ShowValue(rect, value);
        else
          GUI.Label(rect, "No value", BGStyle.Attention);

        BGEditorUtility.Vertical(() =>
        {
          BGEditorUtility.Horizontal(() =>
          {
            if (value != null)
            {
              BGEditorUtility.Label("Type: " + value.GetType().Name);
              var absolutePath = BGEditorUtility.GetAbsolutePath(fullPath);
              // Size and extension are shown only when the resolved path exists on disk as a file.
              if (File.Exists(absolutePath))
              {
                BGEditorUtility.Label("Size: " + ToStringSize(new FileInfo(absolutePath).Length));
                var extension = Path.GetExtension(absolutePath);
                if (!string.IsNullOrEmpty(extension)) BGEditorUtility.Label("Ext: " + extension);
              }
            }
            transferFocus.Start();
            EditorGUILayout.TextField("Loader", assetField.AssetLoader.Name, BGStyle.Editor_textField);
            transferFocus.End();

            if (path != null)
              BGEditorUtility.Vertical(() =>
              {
                using (BGUsingEditor.LabelWidth(52))
                {

                  EditorGUILayout.TextField("Path", path, BGStyle.Editor_textField);
                  if (!string.IsNullOrEmpty(fullPath))
                    EditorGUILayout.TextField("Full Path", fullPath, BGStyle.Editor_textField);
                  else
                    GUILayout.TextField("Asset can not be found", BGStyle.Attention);
                }
              });


          });
          // The button is disabled only when there is neither a loaded asset nor a stored path.
          // Clearing stores null and closes the window, because the values it captured are now
          // stale.
          using (BGUsingEditor.DisableGUI(value == null && path == null))
          {
            if (BGEditorUtility.Button("Clear value"))
            {
              context.SetLastUpdatedFieldId(assetField.Id);
              assetField.SetStoredValue(entity.Index, null);
              window.Close();
            }
          }

          if (BGEditorUtility.Button(
              new GUIContent("Update cache",
                "Use this button to clear internal caches. Also, Addressables system may use folders. If folders are used we build a cache for retrieving assets. Building a cache could be very expensive operation. Press this button to re-build the cache manually")))
          {
            // The sprite atlas cache is always cleared. After that, the Addressables loader
            // rebuilds its own cache, and any other loader manager is refreshed only if it
            // supports UpdatableCache.
            BGSpriteEditorSpriteAtlas.ClearCache();
            if (assetField.AssetLoader is BGAssetLoaderAddressables)
              UpdateCache();
            else if (loaderManager is BGAssetLoaderManagerA.UpdatableCache updatableCache) updatableCache.Update();

            window.Close();

          }

          if (BGEditorUtility.Button("Select in Editor")) SelectObjectInEditor(value, path, loaderManager, assetField.AssetLoader);

          GUILayout.Space(1);
          if (BGEditorUtility.Button("Choose"))
          {
            window.Close();
            // The window is closed before the picker opens. The chosen path is then applied by
            // OnFileChosen through the callback.
            loaderManager.ChosePath(assetField.AssetLoader, SupportedFileFormats, newPath => OnFileChosen(window, context, assetField, entity, loaderManager, newPath));
          }
        }, EditorStyles.helpBox);

      });
    }

    private void UpdateCache()
    {
      // Exceptions from the rebuild are handled by CatchException, so the "Cache is updated"
      // dialog appears only when UpdateCache returned normally.
      BGEditorUtility.CatchException(() =>
      {
        BGAssetLoaderManagerAddressables.UpdateCache();
        EditorUtility.DisplayDialog("Information", "Cache is updated!", "Ok");
      }, null, null, true);
    }

    protected virtual void SelectObjectInEditor(T value, string path, BGAssetLoaderManagerA loaderManager, BGAssetLoaderA assetFieldAssetLoader)
    {
      if (value == null) return;
      EditorGUIUtility.PingObject(value);
    }

    protected virtual string GetAssetPath(T value, string path, BGAssetLoaderManagerA loaderManager, BGAssetLoaderA assetFieldAssetLoader)
    {
      return AssetDatabase.GetAssetPath(value);
    }

    /// <summary>
    /// For example, 1536 gives "1.50 KB", 1 gives "1.00 Byte" and 5 gives "5.00 Bytes". Zero is
    /// handled before the loop, and a negative value matches no threshold and returns "unknown".
    /// </summary>
    public static string ToStringSize(long value)
    {
      if (value == 0) return "0 Bytes";

      for (var i = Size2Label.Length - 1; i >= 0; i--)
      {
        var pair = Size2Label[i];
        // " Byte" and " Bytes" both count single bytes: the key 2 only marks where the plural starts.
        if (value >= pair.Key) return (value / (double) (pair.Key < 1024L ? 1L : pair.Key)).ToString("0.00") + pair.Value;
      }

      return "unknown";
    }

    /// <summary>
    /// Returns whether the cell button was pressed, and always assigns buttonRect so Edit can
    /// attach the drop area. When no asset is loaded, the rectangle is the last one laid out by the
    /// placeholder button.
    /// </summary>
    protected virtual bool ShowValue(BGEntityViewContext context, BGFieldViewContext fieldContext, T value, BGAssetLoaderManagerA loaderManager, string path,
      BGFieldUnityAssetA<T> assetField, BGEntity entity, out Rect buttonRect)
    {
      var buttonPressed = false;

      if (value == null)
      {
        buttonPressed = ShowNotLoadedButton(path, fieldContext);
        buttonRect = GUILayoutUtility.GetLastRect();
      }
      else
      {
        BGEditorUtility.ButtonWithPreview(fieldContext, out buttonRect,
          () => buttonPressed = GUILayout.Button(loaderManager.GetButtonValue(path, value, assetField.AssetLoader), GetButtonStyle(value, assetField, fieldContext),
            fieldContext.Options),
          newRect =>
          {
            //editor style background
            GUI.Label(new Rect(newRect) {height = fieldContext.Height}, "", BGSpriteEditor.GetBackStyle());

            var paddedRect = BGEditorUtility.AddPadding(newRect);
            ShowValue(paddedRect, value);
            BGEditorUtility.DragStart(paddedRect, value);

            // Clicks on the preview area are handed to the click detector, which can ping the
            // asset through SelectObjectInEditor.
            DetectMouseClick(value, loaderManager, path, assetField, entity, paddedRect);
          });
      }

      return buttonPressed;
    }

    public void DetectMouseClick(T value, BGAssetLoaderManagerA loaderManager, string path, BGFieldUnityAssetA<T> assetField, BGEntity entity, Rect previewRect)
    {
      BGAssetMouseClickDetector.Process(previewRect, entity, assetField, () => SelectObjectInEditor(value, path, loaderManager, assetField.AssetLoader));
    }

    /// <summary>
    /// The LB style variants are used for every cell except the last one in a row. The same rule is
    /// applied in ShowNotLoadedButton.
    /// </summary>
    protected virtual GUIStyle GetButtonStyle(T value, BGFieldUnityAssetA<T> assetField, BGFieldViewContext fieldContext)
    {
      if (value == null)
      {
        if (!fieldContext.Last) return BGStyle.CellButtonNoValueLB;
        return BGStyle.CellButtonNoValue;
      }

      if (!fieldContext.Last) return BGStyle.CellButtonLB;
      return BGStyle.CellButton;
    }


    protected virtual void OnDragValue(BGEntityViewContext context, BGFieldUnityAssetA<T> field, BGEntity entity, Object obj, BGAssetLoaderManagerA loaderManager)
    {
      // Checks run in order: the dropped object must be a T, then pass CanBeAssigned, then have
      // its path resolved by the field's loader. A resolve exception is reported through Exit with
      // the loader name and message.
      BGEditorUtility.ExitIf(!(obj is T), "This object can not be assigned to this field. Required type is $, actual type is $", typeof(T).FullName, obj.GetType().FullName);
      var error = CanBeAssigned(field, obj);
      BGEditorUtility.ExitIf(error != null, error);
      string newPath = null;
      try
      {
        newPath = loaderManager.ResolvePath(field.AssetLoader, obj);
      }
      catch (Exception e)
      {
        BGEditorUtility.Exit("This object path can not be resolved with field's loader= $. Error: $", field.AssetLoader.Name, e.Message);
      }

      // The path is stored before CheckIfAvailable runs, so an asset that cannot be loaded back
      // still keeps its path and only produces a notice. ExitGUI then ends the current GUI pass
      // after the data change.
      field.SetStoredValue(entity.Index, newPath);
      context.SetLastUpdatedFieldId(field.Id);
      CheckIfAvailable(loaderManager, field.AssetLoader, newPath);
      GUIUtility.ExitGUI();
    }

    protected virtual void OnFileChosen(EditorWindow popup, BGEntityViewContext context, BGFieldUnityAssetA<T> assetField, BGEntity entity,
      BGAssetLoaderManagerA loaderManager, string newPath)
    {
      // A path that does not load skips the CanBeAssigned check and is stored anyway.
      // CheckIfAvailable then reports that it can not be loaded.
      var asset = Load(loaderManager, assetField.AssetLoader, newPath);
      if (asset != null)
      {
        var error = CanBeAssigned(assetField, asset);
        BGEditorUtility.ExitIf(error != null, error);
      }

      context.SetLastUpdatedFieldId(assetField.Id);
      assetField.SetStoredValue(entity.Index, newPath);
      CheckIfAvailable(loaderManager, assetField.AssetLoader, newPath);
    }

    /// <summary>
    /// Hook for subclasses: returns an error message to refuse an asset, or null to accept it.
    /// </summary>
    protected virtual string CanBeAssigned(BGFieldUnityAssetA<T> assetField, Object o)
    {
      return null;
    }


    protected virtual void CheckIfAvailable(BGAssetLoaderManagerA loaderManager, BGAssetLoaderA loader, string newPath)
    {
      var asset = Load(loaderManager, loader, newPath);
      // Reports only through ExitOkIf after the value is already set. Nothing is rolled back when
      // the asset is missing.
      BGEditorUtility.ExitOkIf(asset == null, "Value was set, however this asset can not be loaded as [$] asset with field loader [$]", typeof(T), loader.GetType().Name);
    }

    /// <summary>
    /// A null or empty path returns null without touching the cache. Any other result is cached per
    /// loader kind, including a null from a failed load, until the cache period expires.
    /// </summary>
    public virtual T Load(BGAssetLoaderManagerA loaderManager, BGAssetLoaderA loader, string path)
    {
      if (string.IsNullOrEmpty(path)) return null;
      if (cache.Get(path, loader, out var asset)) return asset;
      var ret = loaderManager.TryToLoad<T>(path, loader);
      cache.Add(loader, path, ret);
      return ret;
    }


    protected virtual void ShowValue(Rect rect, T value)
    {
      if (value == null) return;
      var previewTexture = AssetPreview.GetAssetPreview(value);
      // Falls back to the mini thumbnail when no preview exists yet; for example, AssetPreview may
      // still be generating it.
      if (previewTexture == null) previewTexture = AssetPreview.GetMiniThumbnail(value);
      GUI.DrawTexture(rect, previewTexture);
    }


    public override AddHandler GetAddHandler()
    {
      return new AddHandlerAsset();
    }


    /// <summary>
    /// Distinguishes an empty path ("None") from a stored path whose asset did not load ("None[not
    /// loaded]", drawn in the invalid style).
    /// </summary>
    public static bool ShowNotLoadedButton(string path, BGFieldViewContext fieldContext)
    {
      string text;
      GUIStyle style;
      if (string.IsNullOrEmpty(path))
      {
        text = "None";
        style = fieldContext.Last ? BGStyle.CellButtonNoValue : BGStyle.CellButtonNoValueLB;
      }
      else
      {
        text = "None[not loaded]";
        style = fieldContext.Last ? BGStyle.CellButtonInvalid : BGStyle.CellButtonInvalidLB;
      }

      return GUILayout.Button(text, style, fieldContext.Options);
    }

    /// <summary>
    /// Keeps the loader that the next added field will get. It starts from the loader type and
    /// config saved in editor preferences.
    /// </summary>
    internal class AddHandlerAsset : AddHandler
    {
      private BGAssetLoaderA loader;

      public AddHandlerAsset()
      {
        Reset();
      }

      protected virtual void Reset()
      {
        try
        {
          loader = BGUtil.Create<BGAssetLoaderA>(BGEditorPrefs.DefaultAssetLoader, false);
          loader.ConfigFromString(BGEditorPrefs.DefaultAssetLoaderConfig);
        }
        catch
        {
          // Any failure while creating or configuring the saved default, such as an unknown type
          // name, falls back to the Resources loader.
          loader = new BGAssetLoaderResources();
        }
      }

      public override void OnGui(BGMetaEntity meta, Type fieldType)
      {
        EditLoader(loader.GetType(), newLoader => { loader = BGUtil.Create<BGAssetLoaderA>(newLoader, false); });
        BGAssetLoaderManagerA.GetManager(loader.GetType()).Edit(loader);
      }

      public override void AddField(BGMetaEntity meta, string name, Type fieldType)
      {
        BeforeAdd();
        // The created field is cast to WithLoaderI with "as", so fieldType is expected to
        // implement it.
        var field = BGUtil.Create<BGField>(fieldType, false, meta, name) as BGAssetLoaderA.WithLoaderI;
        field.AssetLoader = loader;
        OnAdd(field);
        // The loader just used is saved as the new default. Reset then builds a fresh instance
        // from it, so the added field and this handler do not share one loader object.
        Save();
        Reset();
      }

      protected virtual void BeforeAdd()
      {
      }

      protected virtual void OnAdd(BGAssetLoaderA.WithLoaderI field)
      {
      }

      private void Save()
      {
        try
        {
          // Preference writes that throw are ignored. The previous defaults stay in place, and the
          // field is still added.
          BGEditorPrefs.DefaultAssetLoader = loader.GetType().FullName;
          BGEditorPrefs.DefaultAssetLoaderConfig = loader.ConfigToString();
        }
        catch
        {
        }
      }
    }

    /// <summary>
    /// Path-to-asset maps kept per loader kind: Resources, Addressables, and all others together.
    /// The same path string can then map to different assets for different loaders.
    /// </summary>
    protected internal class CacheForAsset
    {
      /// <summary>
      /// Randomized per instance, so caches of different asset types tend not to expire on the same
      /// frame.
      /// </summary>
      private readonly double Period = UnityEngine.Random.Range(1.4f, 1.6f); //renew every 1.5 sec

      private double lastUpdated;

      private Dictionary<string, T> path2SpriteResources = new Dictionary<string, T>();
      private Dictionary<string, T> path2SpriteAddressables = new Dictionary<string, T>();
      private Dictionary<string, T> path2SpriteOther = new Dictionary<string, T>();


      public CacheForAsset()
      {
      }

      /// <summary>
      /// Lets a caller set a fixed expiry period instead of the random one.
      /// </summary>
      public CacheForAsset(double period)
      {
        Period = period;
      }

      /// <summary>
      /// lastUpdated starts at zero, so the cache is reported obsolete from the moment editor
      /// uptime exceeds Period until the first Clear.
      /// </summary>
      public bool Obsolete => EditorApplication.timeSinceStartup > lastUpdated + Period;

      internal bool Get(string fullPath, BGAssetLoaderA loader, out T result)
      {
        // Expiry is checked only on reads. All three maps are dropped together and the timer
        // restarts.
        if (Obsolete) Clear();
        var dict = GetDict(loader);
        return dict.TryGetValue(fullPath, out result);
      }

      private Dictionary<string, T> GetDict(BGAssetLoaderA loader)
      {
        Dictionary<string, T> dict;
        if (loader is BGAssetLoaderResources)
          dict = path2SpriteResources;
        else if (loader is BGAssetLoaderAddressables)
          dict = path2SpriteAddressables;
        else
          dict = path2SpriteOther;
        return dict;
      }

      public void Clear()
      {
        lastUpdated = EditorApplication.timeSinceStartup;
        path2SpriteResources.Clear();
        path2SpriteAddressables.Clear();
        path2SpriteOther.Clear();
      }

      public void Add(BGAssetLoaderA loader, string fullPath, T asset)
      {
        var dict = GetDict(loader);
        // The indexer overwrites an existing entry, so repeated adds for the same path keep the
        // latest result.
        dict[fullPath] = asset;
      }
    }
  }
}
