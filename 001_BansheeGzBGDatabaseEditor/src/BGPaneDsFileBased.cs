using System;
using System.IO;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// Editor of a file data source: the file path (typed or chosen with the file panel; kept relative to the project folder
    /// when the file is inside it), whether the file exists, then the subclass's own settings (AdditionalGui).
    /// </summary>
    public abstract class BGPaneDsFileBased : BGPaneDs
    {
        public abstract string FileDialogTitle { get; }

        /// <summary>
        /// Extension of files the file panel shows (without the dot)
        /// </summary>
        public abstract string FileExtension { get; }

        /// <summary>
        /// Extension added to a new file name without one
        /// </summary>
        public virtual string DefaultExtension => FileExtension;

        private BGDsFileBased FileDataSource => (BGDsFileBased) DataSource;

        public override void Gui()
        {
            var ds = FileDataSource;
            if (ds == null) return;

            BGEditorUtility.Horizontal(() =>
            {
                BGSettingsEditor.TextField("File", ds.Path, s => ds.Path = s);
                if (BGEditorUtility.Button("Choose...", 80))
                {
                    var realPath = ds.RealPath;
                    var folder = string.IsNullOrEmpty(realPath) ? ProjectFolder : Path.GetDirectoryName(realPath);
                    var path = EditorUtility.SaveFilePanel(FileDialogTitle, folder, string.IsNullOrEmpty(realPath) ? "" : Path.GetFileName(realPath), FileExtension);
                    if (!string.IsNullOrEmpty(path))
                    {
                        if (string.IsNullOrEmpty(Path.GetExtension(path)) && !string.IsNullOrEmpty(DefaultExtension)) path += "." + DefaultExtension;
                        ds.Path = ToProjectPath(path);
                        BGSettingsEditor.FireChange();
                    }
                }
            });

            var error = ds.Error;
            if (error == null)
                BGEditorUtility.Horizontal(() =>
                {
                    BGEditorUtility.Label("Full path: " + ds.RealPath);
                    GUILayout.FlexibleSpace();
                    BGEditorUtility.Label(File.Exists(ds.RealPath) ? "File exists" : "File does not exist");
                });

            AdditionalGui();
        }

        /// <summary>
        /// The data source type's own settings, below the file
        /// </summary>
        protected virtual void AdditionalGui()
        {
        }

        private static string ProjectFolder => Path.GetDirectoryName(Application.dataPath);

        /// <summary>
        /// Path relative to the project folder if the file is inside it
        /// </summary>
        private static string ToProjectPath(string path)
        {
            var full = Path.GetFullPath(path);
            var project = Path.GetFullPath(ProjectFolder ?? "");
            if (!project.EndsWith(Path.DirectorySeparatorChar.ToString())) project += Path.DirectorySeparatorChar;
            return full.StartsWith(project, StringComparison.Ordinal) ? full.Substring(project.Length).Replace('\\', '/') : path;
        }
    }
}
