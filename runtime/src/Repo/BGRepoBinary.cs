/*
 * Turns a database into one byte array and back. Write emits a four-byte header and the format
 * version, then the add-ons as plain data. After them comes either the content (tables, values,
 * keys, indexes and views), or, when the Settings add-on changes content, that content as JSON or
 * binary, encoded by the add-on into one length-prefixed array. Read consumes the same sequence in
 * the same order, so each value written must be read back at the same position. Reading builds
 * tables, then fields, rows, values, keys and indexes, and views last, because each step looks up
 * objects made by an earlier one.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// The database's own binary file format.
    /// Layout (all numbers little-endian, strings and byte arrays length-prefixed, -1 for null):
    ///   "BGDB" int version
    ///   add-ons: int count, per add-on: type name, config bytes
    ///   tables:  int count, per table: type name, id, name, flags, addon, comment, controller, config bytes,
    ///            fields (int count, per field: type name, id, name, flags, addon, comment, controller,
    ///            default value, custom editor, custom formatter, config bytes), rows (int count, ids)
    ///   values:  per table, per field: byte array holding the values of all rows (WriteValue/ReadValue)
    ///   keys and indexes: per table: int count, per key: id, name, flags, addon, comment, controller, field ids;
    ///            int count, per index: id, name, flags, addon, comment, controller, field id
    ///   views:   int count, per view: type name, id, name, flags, addon, comment, controller, config bytes
    /// With the Settings add-on set to JSON, zipped content or an encryptor, everything after the add-ons is one byte array:
    /// the tables to views part (or, for JSON, the BGJson text of the whole database), zipped, then encrypted.
    /// </summary>
    public class BGRepoBinary
    {
        /// <summary>
        /// Written one char per byte with no length prefix; Read compares the first four bytes
        /// against it to reject data that is not a database file.
        /// </summary>
        private const string Magic = "BGDB";
        /// <summary>
        /// Read rejects only versions above this one; any file with this version or a lower one
        /// passes the check.
        /// </summary>
        public const int FormatVersion = 1;

        /// <summary>
        /// Bit values for the one flags byte each object carries; an object sets only the bits that
        /// apply to it, e.g. a table that is System and Singleton writes 1 | 8 = 9.
        /// </summary>
        private const byte FlagSystem = 1;
        private const byte FlagEmptyName = 2;
        private const byte FlagUniqueName = 4;
        private const byte FlagSingleton = 8;
        private const byte FlagUserReadonly = 16;
        /// <summary>
        /// Only fields use this bit, and only keys use FlagUnique; they share values with the table
        /// bits, which is fine because each byte is decoded for one kind of object.
        /// </summary>
        private const byte FlagRequired = 32;
        private const byte FlagUnique = 64;

        //================================================================================================
        //                                              Write
        //================================================================================================
        /// <summary>
        /// The database as bytes
        /// </summary>
        public byte[] Write(BGRepo repo)
        {
            // ToArray is taken inside the using block, before the writer is disposed.
            using (var writer = new BGBinaryWriter())
            {
                // Each char is cast to a byte, so the four ASCII letters become four bytes.
                foreach (var c in Magic) writer.AddByte((byte) c);
                writer.AddInt(FormatVersion);

                //addons
                var addons = repo.Addons.Addons;
                // Add-ons always go first and unencoded, so Read can create the Settings add-on
                // before it has to decode the rest.
                writer.AddInt(addons.Count);
                foreach (var addon in addons)
                {
                    // The full type name is what Read resolves with BGUtil.GetType; an add-on
                    // class that is renamed or moved makes existing files fail to load.
                    writer.AddString(addon.GetType().FullName);
                    writer.AddByteArray(addon.ConfigToBytes());
                }

                // the Settings add-on has the rest written as JSON, zipped or encrypted; the add-ons above stay plain, so the reader knows how to read it
                var settings = repo.Addons.Get<BGAddonSettings>();
                // The content is built as its own array so Encode can transform it whole; the
                // length prefix from AddByteArray lets Read take it back with
                // ReadByteArraySegment.
                if (settings != null && settings.ChangesContent) writer.AddByteArray(settings.Encode(WriteContent(repo, settings.Format)));
                else WriteContent(writer, repo);

                return writer.ToArray();
            }
        }

        /// <summary>
        /// Tables, values, keys, indexes and views in the format the Settings add-on names
        /// </summary>
        private static byte[] WriteContent(BGRepo repo, BGAddonSettings.FormatEnum format)
        {
            // JSON uses a full, compact row-based export, the same mode and format that Read
            // passes to FromJson; the two must stay equal.
            if (format == BGAddonSettings.FormatEnum.JSON)
                return Encoding.UTF8.GetBytes(BGJson.ToJson(repo, new BGJson.ExportRequest {mode = BGJsonTransferModeEnum.Full, format = BGJsonFormatEnum.CompactRowBased}).ToString());
            // A separate writer yields the binary content as a standalone array for Encode.
            using (var writer = new BGBinaryWriter())
            {
                WriteContent(writer, repo);
                return writer.ToArray();
            }
        }

        /// <summary>
        /// Sections go in a fixed order: structure, values, keys and indexes, views; Read walks
        /// them in this order and keeps no other markers.
        /// </summary>
        private static void WriteContent(BGBinaryWriter writer, BGRepo repo)
        {
            //structure
            var metas = repo.FindMetas();
            // Tables go in database order and are recreated in that order, which keeps table
            // positions across a save and load.
            writer.AddInt(metas.Count);
            foreach (var meta in metas)
            {
                writer.AddString(meta.GetType().FullName);
                writer.AddId(meta.Id);
                writer.AddString(meta.Name);
                // The five table flags share one byte, e.g. a user-readonly table with an empty
                // name writes 2 | 16 = 18.
                writer.AddByte((byte) ((meta.System ? FlagSystem : 0) | (meta.EmptyName ? FlagEmptyName : 0) | (meta.UniqueName ? FlagUniqueName : 0)
                                       | (meta.Singleton ? FlagSingleton : 0) | (meta.UserDefinedReadonly ? FlagUserReadonly : 0)));
                // Addon, comment and controller type follow the flags for every kind of object;
                // field, key and index reads take them inline in the same order.
                WriteCommon(writer, meta);
                writer.AddByteArray(meta.ConfigToBytes());

                // Field headers are written here with the table, but Read only buffers them and
                // creates the fields in a later pass.
                writer.AddInt(meta.CountFields);
                meta.ForEachField(field =>
                {
                    writer.AddString(field.GetType().FullName);
                    writer.AddId(field.Id);
                    writer.AddString(field.Name);
                    writer.AddByte((byte) ((field.System ? FlagSystem : 0) | (field.UserDefinedReadonly ? FlagUserReadonly : 0) | (field.Required ? FlagRequired : 0)));
                    WriteCommon(writer, field);
                    // These three strings and the config bytes match the order of the FieldData
                    // initializer in Read.
                    writer.AddString(field.DefaultValue);
                    writer.AddString(field.CustomEditorTypeAsString);
                    writer.AddString(field.CustomStringFormatterTypeAsString);
                    writer.AddByteArray(field.ConfigToBytes());
                });

                // Only row ids are stored here; the values follow in the values section, by row
                // position.
                writer.AddInt(meta.CountEntities);
                meta.ForEachEntity(entity => writer.AddId(entity.Id));
            }

            //values
            foreach (var meta in metas)
                meta.ForEachField(field =>
                {
                    // Each field gets its own array holding all its row values, so Read can read
                    // them from a sub-reader row by row.
                    using (var valuesWriter = new BGBinaryWriter())
                    {
                        // Values go by row index 0 to CountEntities - 1; Read creates rows in the
                        // stored id order, so index i maps back to the same row.
                        for (var i = 0; i < meta.CountEntities; i++) field.WriteValue(valuesWriter, i);
                        writer.AddByteArray(valuesWriter.ToArray());
                    }
                });

            //keys & indexes
            foreach (var meta in metas)
            {
                // A key is written with its field ids, which Read resolves against the same table.
                writer.AddInt(meta.CountKeys);
                meta.ForEachKey(key =>
                {
                    writer.AddId(key.Id);
                    writer.AddString(key.Name);
                    // A system key that is unique writes 1 | 64 = 65.
                    writer.AddByte((byte) ((key.System ? FlagSystem : 0) | (key.IsUnique ? FlagUnique : 0)));
                    WriteCommon(writer, key);
                    writer.AddInt(key.CountFields);
                    key.ForEachField(field => writer.AddId(field.Id));
                });
                writer.AddInt(meta.CountIndexes);
                meta.ForEachIndex(index =>
                {
                    writer.AddId(index.Id);
                    writer.AddString(index.Name);
                    // Indexes keep only the system bit.
                    writer.AddByte((byte) (index.System ? FlagSystem : 0));
                    WriteCommon(writer, index);
                    // An index covers exactly one field, so only one id is written and no count.
                    writer.AddId(index.Field.Id);
                });
            }

            //views
            var views = repo.FindViews();
            // Views are written after all tables, and Read creates them only after every table,
            // key and index exists.
            writer.AddInt(views.Count);
            foreach (var view in views)
            {
                writer.AddString(view.GetType().FullName);
                writer.AddId(view.Id);
                writer.AddString(view.Name);
                writer.AddByte((byte) (view.System ? FlagSystem : 0));
                WriteCommon(writer, view);
                writer.AddByteArray(view.ConfigToBytes());
            }
        }

        /// <summary>
        /// Three strings in a fixed order: addon, comment, controller type.
        /// </summary>
        private static void WriteCommon(BGBinaryWriter writer, BGMetaObject metaObject)
        {
            writer.AddString(metaObject.Addon);
            writer.AddString(metaObject.Comment);
            writer.AddString(metaObject.ControllerType);
        }

        /// <summary>
        /// Must read in the same order as WriteCommon writes.
        /// </summary>
        private static void ReadCommon(BGBinaryReader reader, BGMetaObject metaObject)
        {
            metaObject.Addon = reader.ReadString();
            metaObject.Comment = reader.ReadString();
            metaObject.ControllerType = reader.ReadString();
        }

        //================================================================================================
        //                                              Read
        //================================================================================================
        /// <summary>
        /// A new database from bytes
        /// </summary>
        public BGRepo Read(byte[] content)
        {
            // Events are off while the new database is filled, so building it fires no structure
            // changes.
            var repo = new BGRepo();
            repo.Events.WithEventsDisabled(() => Read(repo, content));
            return repo;
        }

        /// <summary>
        /// Adds the content to the (empty) database
        /// </summary>
        public void Read(BGRepo repo, byte[] content)
        {
            // Null content throws; empty content leaves the database as it is.
            if (content == null) throw new BGException("Can not read database: content is null");
            // an empty file is a new, empty database (the editor's create page writes one)
            if (content.Length == 0) return;
            var reader = new BGBinaryReader(content);
            // IsEnd is checked before each byte, so input shorter than four bytes gets the same
            // not-a-database error as a wrong header.
            foreach (var c in Magic)
                if (reader.IsEnd || reader.ReadByte() != (byte) c)
                    throw new BGException("Can not read database: the data is not a database file");
            var version = reader.ReadInt();
            // A newer format throws with both numbers; older or equal versions go on to the
            // add-ons.
            if (version > FormatVersion) throw new BGException("Can not read database: format version $ is newer than supported $", version, FormatVersion);

            //addons
            var addonCount = reader.ReadInt();
            for (var i = 0; i < addonCount; i++)
            {
                var typeName = reader.ReadString();
                var config = reader.ReadByteArraySegment();
                // An add-on whose type can not be found ends the read with an exception.
                var type = BGUtil.GetType(typeName);
                if (type == null) throw new BGException("Can not read database: addon type $ is not found", typeName);
                var addon = BGUtil.Create<BGAddon>(type);
                addon.ConfigFromBytes(config);
                // The add-on is added before the Settings lookup below, so a stored Settings
                // add-on is found there.
                repo.Addons.Add(addon);
            }

            // the Settings add-on: the rest is one byte array, encrypted, zipped or JSON
            var settings = repo.Addons.Get<BGAddonSettings>();
            // ChangesContent is taken from the stored Settings config, so it decides how the bytes
            // were written.
            if (settings != null && settings.ChangesContent)
            {
                // Decode reverses the encoding Write applied to the content.
                var decoded = settings.Decode(reader.ReadByteArraySegment());
                if (settings.Format == BGAddonSettings.FormatEnum.JSON)
                {
                    // The JSON import fills the whole database, so the binary sections below are
                    // skipped.
                    BGJson.FromJson(repo, JSON.Parse(Encoding.UTF8.GetString(decoded.Array, decoded.Offset, decoded.Count)),
                        new BGJson.ImportRequest {mode = BGJsonTransferModeEnum.Full, format = BGJsonFormatEnum.CompactRowBased});
                    return;
                }

                // From here on, all reads take from the decoded bytes, not the outer file.
                reader = new BGBinaryReader(decoded);
            }

            //structure: tables first, so relation settings can point to any table
            var metaCount = reader.ReadInt();
            // These three lists run in parallel, indexed by table position i.
            var metas = new List<BGMetaEntity>(metaCount);
            var fieldsData = new List<List<FieldData>>(metaCount);
            var entityIds = new List<List<BGId>>(metaCount);
            for (var i = 0; i < metaCount; i++)
            {
                var typeName = reader.ReadString();
                var id = reader.ReadId();
                var name = reader.ReadString();
                var flags = reader.ReadByte();
                var type = BGUtil.GetType(typeName);
                if (type == null) throw new BGException("Can not read database: table type $ (table $) is not found", typeName, name);
                BGMetaEntity meta;
                // The static flag is set only around the constructor call, and the finally block
                // clears it even when creation throws.
                BGMetaEntity.SkipNameField = true;
                try
                {
                    meta = BGUtil.Create<BGMetaEntity>(type, true, repo, id, name);
                }
                finally
                {
                    BGMetaEntity.SkipNameField = false;
                }

                // Each table flag is tested against its own bit.
                meta.System = (flags & FlagSystem) != 0;
                meta.EmptyName = (flags & FlagEmptyName) != 0;
                meta.UniqueName = (flags & FlagUniqueName) != 0;
                meta.Singleton = (flags & FlagSingleton) != 0;
                meta.UserDefinedReadonly = (flags & FlagUserReadonly) != 0;
                ReadCommon(reader, meta);
                // The config bytes come after the three common strings, the order WriteContent
                // uses.
                meta.ConfigFromBytes(reader.ReadByteArraySegment());
                metas.Add(meta);

                var fieldCount = reader.ReadInt();
                var fields = new List<FieldData>(fieldCount);
                for (var j = 0; j < fieldCount; j++)
                {
                    // Initializer assignments run in text order, so the reads follow the written
                    // order: type name, id, name, flags, the three common strings, default value,
                    // editor, formatter and config.
                    var data = new FieldData
                    {
                        TypeName = reader.ReadString(),
                        Id = reader.ReadId(),
                        Name = reader.ReadString(),
                        Flags = reader.ReadByte(),
                        Addon = reader.ReadString(),
                        Comment = reader.ReadString(),
                        ControllerType = reader.ReadString(),
                        DefaultValue = reader.ReadString(),
                        CustomEditor = reader.ReadString(),
                        CustomFormatter = reader.ReadString(),
                        Config = reader.ReadByteArraySegment()
                    };
                    fields.Add(data);
                }

                // Fields are only buffered here and are created in the next pass, once every table
                // exists.
                fieldsData.Add(fields);

                var entityCount = reader.ReadInt();
                var ids = new List<BGId>(entityCount);
                for (var j = 0; j < entityCount; j++) ids.Add(reader.ReadId());
                // Row ids are kept until all fields exist, and rows are created in the pass after.
                entityIds.Add(ids);
            }

            //fields
            for (var i = 0; i < metaCount; i++)
            {
                var meta = metas[i];
                foreach (var data in fieldsData[i])
                {
                    var field = BGField.Create(meta, data.TypeName, data.Id, data.Name, data.Config, (data.Flags & FlagSystem) != 0,
                        data.CustomEditor, data.CustomFormatter, false);
                    // Readonly and required come from the flags byte; the system bit was already
                    // passed to Create.
                    field.UserDefinedReadonly = (data.Flags & FlagUserReadonly) != 0;
                    field.Required = (data.Flags & FlagRequired) != 0;
                    field.Addon = data.Addon;
                    field.Comment = data.Comment;
                    field.ControllerType = data.ControllerType;
                    field.DefaultValue = data.DefaultValue;
                }
            }

            //rows
            for (var i = 0; i < metaCount; i++)
                foreach (var id in entityIds[i])
                    metas[i].NewEntity(id);

            //values
            for (var i = 0; i < metaCount; i++)
            {
                var meta = metas[i];
                // Fields are read in the table's field order, which must match the ForEachField
                // order used when writing; one array is read per field even for a table with no
                // rows.
                for (var j = 0; j < meta.CountFields; j++)
                {
                    var field = meta.GetField(j);
                    var valuesReader = new BGBinaryReader(reader.ReadByteArraySegment());
                    // k runs over the rows just created from the stored ids, matching the row
                    // index used in WriteValue.
                    for (var k = 0; k < meta.CountEntities; k++) field.ReadValue(valuesReader, k);
                }
            }

            //keys & indexes
            for (var i = 0; i < metaCount; i++)
            {
                var meta = metas[i];
                // Key and index sections come one table after another, in table order.
                var keyCount = reader.ReadInt();
                for (var j = 0; j < keyCount; j++)
                {
                    var id = reader.ReadId();
                    var name = reader.ReadString();
                    var flags = reader.ReadByte();
                    var addon = reader.ReadString();
                    var comment = reader.ReadString();
                    var controller = reader.ReadString();
                    var count = reader.ReadInt();
                    var fields = new BGField[count];
                    // Each key field is looked up by id in this table.
                    for (var k = 0; k < count; k++) fields[k] = meta.GetField(reader.ReadId());
                    new BGKey(id, name, fields)
                    {
                        // A flags byte of 65 gives both IsUnique and System true; 64 gives a
                        // unique key that is not a system key.
                        IsUnique = (flags & FlagUnique) != 0, System = (flags & FlagSystem) != 0, Addon = addon, Comment = comment, ControllerType = controller
                    };
                }

                var indexCount = reader.ReadInt();
                for (var j = 0; j < indexCount; j++)
                {
                    var id = reader.ReadId();
                    var name = reader.ReadString();
                    var flags = reader.ReadByte();
                    var addon = reader.ReadString();
                    var comment = reader.ReadString();
                    var controller = reader.ReadString();
                    // One field id per index, looked up in this table.
                    var field = meta.GetField(reader.ReadId());
                    new BGIndex(id, name, field) {System = (flags & FlagSystem) != 0, Addon = addon, Comment = comment, ControllerType = controller};
                }
            }

            //views
            var viewCount = reader.ReadInt();
            // Views come last, after all tables, fields, rows, keys and indexes have been built.
            for (var i = 0; i < viewCount; i++)
            {
                var typeName = reader.ReadString();
                var id = reader.ReadId();
                var name = reader.ReadString();
                var flags = reader.ReadByte();
                var type = BGUtil.GetType(typeName);
                if (type == null) throw new BGException("Can not read database: view type $ (view $) is not found", typeName, name);
                // Views are created through the same factory call as tables, but without the
                // name-field flag.
                var view = BGUtil.Create<BGMetaView>(type, true, repo, id, name);
                view.System = (flags & FlagSystem) != 0;
                ReadCommon(reader, view);
                view.ConfigFromBytes(reader.ReadByteArraySegment());
            }
        }

        /// <summary>
        /// Holds one field's header from the first pass until the field pass creates the field;
        /// Config stays a byte segment until it is handed to BGField.Create.
        /// </summary>
        private class FieldData
        {
            public string TypeName;
            public BGId Id;
            public string Name;
            public byte Flags;
            public string Addon;
            public string Comment;
            public string ControllerType;
            public string DefaultValue;
            public string CustomEditor;
            public string CustomFormatter;
            public ArraySegment<byte> Config;
        }
    }
}
