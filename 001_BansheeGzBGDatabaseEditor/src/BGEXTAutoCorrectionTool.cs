/*
 * Repairs meta and field names in a BGSyncDataStructure in place so that each name passes
 * BGMetaObject.CheckName and is not shared with a sibling. Fix visits each meta in turn. An
 * invalid meta name is replaced by the sheet name, or by a sanitized form from GetFixedName when
 * the sheet name is invalid too. A name still held by another meta then gets a numeric suffix from
 * GenerateUniqueName. Each field of the meta gets the same treatment, starting from its header
 * name and checked only against the other fields of that meta.
 */
using System;
using System.Linq;
using System.Text;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGEXTAutoCorrectionTool
    {
        private readonly BGSyncDataStructure structure;
        private readonly BGRepo repo;


        public BGEXTAutoCorrectionTool(BGRepo repo, BGSyncDataStructure structure)
        {
            this.structure = structure;
            this.repo = repo;
        }

        /// <summary>
        ///     Fix all field and meta names' issues (like forbidden names etc.)
        /// </summary>
        public void Fix()
        {
            foreach (var metaData in structure.metas) Fix(metaData);
        }

        #region private

        private void Fix(BGSyncDataStructure.BGSyncMetaData metaData)
        {
            //if par is missing or has error - use sheet name
            var error = BGMetaObject.CheckName(metaData.metaName);
            // The sheet name is used as it is when CheckName accepts it, otherwise its sanitized
            // form is used; either one is then made unique among all metas.
            if (error != null) metaData.metaName = GenerateUniqueName(BGMetaObject.CheckName(metaData.sheetName) == null ? metaData.sheetName : GetFixedName(metaData.sheetName), HasMeta);

            //duplicate name
            if (HasMetaWithDuplicateName(metaData, metaData.metaName)) metaData.metaName = GenerateUniqueName(metaData.metaName, HasMeta);

            //fields
            foreach (var fieldData in metaData.fields)
            {
                //if par does not have name or the name is forbidden - fix it
                error = BGMetaObject.CheckName(fieldData.fieldName);
                // Field names fall back to the header name or its sanitized form. HasField ignores
                // the field itself, so only other fields of this meta count as clashes, and fields
                // of other metas are never compared.
                if (error != null)
                    fieldData.fieldName = BGMetaObject.CheckName(fieldData.headerName) == null ? GenerateUniqueName(fieldData.headerName, s => HasField(metaData, fieldData, s)) : GenerateUniqueName(GetFixedName(fieldData.headerName), s => HasField(metaData, fieldData, s));

                //if duplicate name - correct the name
                if (HasField(metaData, fieldData, fieldData.fieldName)) fieldData.fieldName = GenerateUniqueName(fieldData.fieldName, s => HasField(metaData, fieldData, s));
            }
        }

        /// <summary>
        /// True when any field of the meta other than the given one already carries the name. The
        /// field is compared by reference and the name by ordinal string equality.
        /// </summary>
        private bool HasField(BGSyncDataStructure.BGSyncMetaData metaData, BGSyncDataStructure.BGSyncFieldData field, string fieldName)
        {
            foreach (var fieldData in metaData.fields)
                if (field != fieldData && fieldData.fieldName == fieldName)
                    return true;

            return false;
        }

        /// <summary>
        /// Builds an identifier from arbitrary text. Blank input gives "T". Otherwise the trimmed
        /// text keeps a leading letter, and any other first character is replaced by 'a'. After
        /// that only letters, digits and underscores are kept, stopping once 32 characters are
        /// collected. Example: " 1st item!" trims to "1st item!" and becomes "astitem".
        /// </summary>
        private string GetFixedName(string name)
        {
            if (string.IsNullOrWhiteSpace(name)) return "T";
            name = name.Trim();
            if (name.Length == 0) return "T";

            var c = name[0];

            var builder = new StringBuilder(char.IsLetter(c) ? c.ToString() : "a");

            for (var i = 1; i < name.Length; i++)
            {
                var chr = name[i];
                if (builder.Length >= 32) break;
                if (char.IsLetterOrDigit(chr) || chr == '_') builder.Append(chr);
            }

            return builder.Length == 0 ? "T" : builder.ToString();
        }

        /// <summary>
        /// Returns the name unchanged when find reports no clash. Otherwise it appends 0, 1, 2 ...
        /// to a prefix and keeps the result at most 31 characters, shortening the prefix whenever a
        /// longer counter would overflow.
        /// </summary>
        private string GenerateUniqueName(string name, Func<string, bool> find)
        {
            //is there any collision?
            if (!find(name)) return name;

            var innerPrefix = name;
            var downSize = 0;
            // A name of 31 or more characters is cut to 30 so that a single-digit suffix still
            // fits; downSize records how far below 31 the prefix now is.
            if (innerPrefix.Length >= 31)
            {
                downSize = 1;
                innerPrefix = innerPrefix.Substring(0, 30);
            }


            for (var i = 0;; i++)
            {
                var newName = innerPrefix + i;
                // Example: a 30-character prefix gives 31-character names for 0..9. At 10 the name
                // would be 32 characters, so the prefix drops to 29 characters and counting
                // restarts at 0, which leaves room for suffixes up to 99.
                if (newName.Length > 31)
                {
                    downSize++;
                    innerPrefix = innerPrefix.Substring(0, 31 - downSize);
                    i = 0;
                    newName = innerPrefix + i;
                }

                if (!find(newName)) return newName;
            }
        }


        private bool HasMeta(string metaName)
        {
            // Matches every meta, including the one currently being renamed.
            return FindMeta(metaData => metaData.metaName == metaName) != null;
        }

        private bool HasMetaWithDuplicateName(BGSyncDataStructure.BGSyncMetaData metaData, string metaName)
        {
            // Unlike HasMeta, skips the given meta, so a name counts as a duplicate only when
            // another meta holds it.
            return FindMeta(m => m != metaData && m.metaName == metaName) != null;
        }

        private BGSyncDataStructure.BGSyncMetaData FindMeta(Predicate<BGSyncDataStructure.BGSyncMetaData> filter)
        {
            return structure.metas.FirstOrDefault(m => filter(m));
        }

        #endregion
    }
}
