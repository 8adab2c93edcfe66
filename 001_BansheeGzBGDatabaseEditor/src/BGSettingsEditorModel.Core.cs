/*
 * Holds the editor's persisted preferences: window sizes, panel and column widths, code generation
 * models, backup counts, import and export jobs, data sources, meta list views and per-table
 * settings keyed by id. It is Serializable so Unity can store its public fields. Its size
 * properties keep those fields within bounds and call BGSettingsEditor.FireChange after an edit.
 * The other part of the class adds per-table accessors that read and write Id2MetaTableConfig.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BansheeGz.BGDatabase;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    /* ReSharper disable InconsistentNaming */
    /* ReSharper disable MergeCastWithTypeCheck */
    [Serializable]
    // ReSharper disable once PartialTypeWithSinglePart
    public partial class BGSettingsEditorModel : BGEditorSettingsI
    {
        /// <summary>
        /// Full type names of the default generators; as plain strings they do not follow a rename
        /// of those types.
        /// </summary>
        public const string DefaultRepoDnaGenerator = "BansheeGz.BGDatabase.Editor.BGRepoDnaGenerator";
        public const string DefaultMonoBehaviorClassesGenerator = "BansheeGz.BGDatabase.Editor.BGMonoBehaviorClassesGenerator";
        public const string DefaultPlaymakerActionsGenerator = "BansheeGz.BGDatabase.Editor.BGPlaymakerActionsGenerator";
        public const string DefaultBoltUnitsGenerator = "BansheeGz.BGDatabase.Editor.BGBoltUnitsGenerator";
        public const string DefaultFlowCanvasUnitsGenerator = "BansheeGz.BGDatabase.Editor.BGFlowCanvasNodesGenerator";

        /// <summary>
        /// Lower bounds for the window sizes; the serialized size fields below start at these
        /// values.
        /// </summary>
        public const int SRWidthMin = 600;
        public const int SRHeightMin = 600;
        public const int MRWidthMin = 900;
        public const int MRHeightMin = 400;

        public string Version = "1.0";
        public float SRWidth = SRWidthMin;
        public float SRHeight = SRHeightMin;

        public float MRWidth = MRWidthMin;
        public float MRHeight = MRHeightMin;

        public float DatabaseLeftWidth = 300;
        public float ConfigLeftWidth = 300;

        public bool InjectScriptableObjects;
        public bool SODetailedLog;
        public bool DoNotIncludeSettings;
        public bool DeltaMode;
        public string DeltaPath;

        public bool ShowMetaListFilter;

        public string MetaListViewModelActive;

        public string PinnedSync;


        public float SRWidthProp
        {
            // The getter applies only the minimum, so a stored value below it still reads as the
            // minimum, e.g. a stored 450 reads as 600.
            get { return Math.Max(SRWidth, SRWidthMin); }
            set
            {
                // The comparison is against the raw stored field. Otherwise the value is clamped
                // to at least the minimum and at most the current screen resolution width, e.g.
                // 500 stores 600 and 5000 on a 1920-wide screen stores 1920; on a screen narrower
                // than 600 the stored value drops below 600 but the getter still returns 600.
                if (Mathf.Approximately(SRWidth, value)) return;
                SRWidth = Math.Min(Math.Max(value, SRWidthMin), Screen.currentResolution.width);
                BGSettingsEditor.FireChange();
            }
        }

        public float SRHeightProp
        {
            get { return Math.Max(SRHeight, SRHeightMin); }
            set
            {
                // Same clamp as the width, with the screen height as the upper bound.
                if (Mathf.Approximately(SRHeight, value)) return;
                SRHeight = Math.Min(Math.Max(value, SRHeightMin), Screen.currentResolution.height);
                BGSettingsEditor.FireChange();
            }
        }


        public float MRWidthProp
        {
            get { return Math.Max(MRWidth, MRWidthMin); }
            set
            {
                // Same pattern with the MR minimums, 900 wide and 400 high.
                if (Mathf.Approximately(MRWidth, value)) return;
                MRWidth = Math.Min(Math.Max(value, MRWidthMin), Screen.currentResolution.width);
                BGSettingsEditor.FireChange();
            }
        }

        public float MRHeightProp
        {
            get { return Math.Max(MRHeight, MRHeightMin); }
            set
            {
                if (Mathf.Approximately(MRHeight, value)) return;
                MRHeight = Math.Min(Math.Max(value, MRHeightMin), Screen.currentResolution.height);
                BGSettingsEditor.FireChange();
            }
        }



        public BGCodeGenDnaModel CodeGenRepoDna = new BGCodeGenDnaModel();
        public BGCodeGenMonoBehaviourModel CodeGenMonoBehaviorClasses = new BGCodeGenMonoBehaviourModel();
        public BGCodeGenPlaymakerModel CodeGenPlaymaker = new BGCodeGenPlaymakerModel();
        public BGCodeGenMTModel CodeGenMT = new BGCodeGenMTModel();
        public BGCodeGenBoltModel CodeGenBolt = new BGCodeGenBoltModel();
        public BGCodeGenFlowCanvasModel CodeGenFlowCanvas = new BGCodeGenFlowCanvasModel();

        public int BackUpInstant = 3;
        public int BackUpDaily = 60;

        /// <summary>
        /// Per-table settings keyed by meta id; the setters in the other part of the class create
        /// entries on demand, and BeforeSave prunes them.
        /// </summary>
        public HashtableId2MetaTableConfig Id2MetaTableConfig = new HashtableId2MetaTableConfig();

        // Imports / Exports
        // ReSharper disable once FieldCanBeMadeReadOnly.Global
        public List<BGSyncModel> SyncList = new List<BGSyncModel>();
        // ReSharper disable once FieldCanBeMadeReadOnly.Global
        public List<BGDataSourceModel> DataSourceList = new List<BGDataSourceModel>();


        public float ColumnWidthKeyId = 100;
        public float ColumnWidthKeyName = 150;
        public float ColumnWidthKeyFields = 200;
        public float ColumnWidthKeyConfig = 200;

        // ReSharper disable once FieldCanBeMadeReadOnly.Global
        public List<BGMetaListViewModel> MetaListViewModels = new List<BGMetaListViewModel>();

        public int ViewTableNameWidth = 100;

        // ReSharper disable once MemberCanBePrivate.Global
        public BGMetaListViewModel MetaListViewModelActiveModel
        {
            get
            {
                if (string.IsNullOrEmpty(MetaListViewModelActive)) return null;
                // Matches by string id; returns null when no active id is stored or no view model
                // has that id.
                return MetaListViewModels.Find(model => string.Equals(MetaListViewModelActive, model.Id));
            }
        }

        /// <summary>
        /// Compares each job's BGId, rebuilt from its SyncId string, with id; returns null when
        /// none matches.
        /// </summary>
        public BGSyncModel FindJob(BGId id)
        {
            return SyncList.Find(syncModel => syncModel.Id == id);
        }

        public BGDataSourceModel FindDataSource(BGId id)
        {
            return DataSourceList.Find(dsModel => dsModel.Id == id);
        }


        /// <summary>
        /// These concrete Serializable subclasses fix the generic key and value types so fields of
        /// these types can be declared and serialized here.
        /// </summary>
        [Serializable]
        public class HashtableId2FieldConfig : BGHashtableIdKey<BGFieldConfigModel>
        {
        }

        [Serializable]
        public class HashtableId2MetaTableConfig : BGHashtableIdKey<BGMetaTableSettingsModel>
        {
        }

        [Serializable]
        public class HashtableId2Float : BGHashtableIdKey<float>
        {
        }

        /// <summary>
        /// Backed by a byte with explicit values, so the numbers persisted in settings stay stable
        /// if members are reordered.
        /// </summary>
        public enum MetaOrderEnum : byte
        {
            Alphabetical = 0,
            Physical = 1
        }

        //for field table
        public HashtableId2FieldConfig Id2FieldConfig = new HashtableId2FieldConfig();

        public int FieldsCount = 30;
    }
}
