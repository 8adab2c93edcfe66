using System.Collections.Generic;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Validates a table as a whole during a validation pass: a singleton table must hold exactly one row, and row names
    /// of a table with unique names must not repeat. Start is called before the rows, Validate for each row, Finish after
    /// the last row.
    /// </summary>
    public class BGMetaEntityValidator
    {
        private readonly BGMetaEntity meta;
        private readonly Dictionary<string, int> name2Count = new Dictionary<string, int>();

        private BGMetaEntityValidator(BGMetaEntity meta)
        {
            this.meta = meta;
        }

        /// <summary>
        /// Validator for the table
        /// </summary>
        public static BGMetaEntityValidator GetValidator(BGMetaEntity meta)
        {
            if (meta == null) throw new BGException("Can not create validator: table is null");
            return new BGMetaEntityValidator(meta);
        }

        public void Start(BGValidationLog databaseLog, BGValidationLog metaLog)
        {
            name2Count.Clear();
            if (meta.Singleton && meta.CountEntities != 1)
                BGValidator.Add(new[] {databaseLog, metaLog}, "Table [$] is a singleton, but has $ rows", meta.Name, meta.CountEntities);
        }

        public void Validate(BGEntity entity, BGValidationLog databaseLog, BGValidationLog metaLog)
        {
            if (!meta.UniqueName || meta.EmptyName) return;
            var name = entity.Name ?? "";
            name2Count[name] = name2Count.TryGetValue(name, out var count) ? count + 1 : 1;
        }

        public void Finish(BGValidationLog databaseLog, BGValidationLog metaLog)
        {
            foreach (var pair in name2Count)
            {
                if (pair.Value < 2) continue;
                BGValidator.Add(new[] {databaseLog, metaLog}, "Table [$] requires unique row names, but name [$] is used by $ rows", meta.Name, pair.Key, pair.Value);
            }

            name2Count.Clear();
        }
    }
}
