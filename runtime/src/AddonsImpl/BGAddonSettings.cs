using System;
using System.IO;
using System.IO.Compression;
using UnityEngine;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Settings add-on: format of the database asset, multi-threaded loading, zipping and the encryptor
    /// </summary>
    [BGAddon.AddonDescriptor(Name = "Settings", ManagerType = "BansheeGz.BGDatabase.Editor.BGAddonManagerSettings")]
    public class BGAddonSettings : BGAddon
    {
        /// <summary>
        /// Format of the database asset (the order matches the editor's buttons)
        /// </summary>
        public enum FormatEnum
        {
            Binary,
            JSON
        }

        [Serializable]
        private class Model
        {
            public FormatEnum format;
            public bool multiThreadedLoading;
            public bool zippedContent;
            public string encryptorType;
            public string encryptorConfig;
            public bool encryptSaveLoadAddon;
        }

        private Model model = new Model();

        public FormatEnum Format
        {
            get => model.format;
            set => Set(ref model.format, value);
        }

        public bool MultiThreadedLoading
        {
            get => model.multiThreadedLoading;
            set => Set(ref model.multiThreadedLoading, value);
        }

        public bool ZippedContent
        {
            get => model.zippedContent;
            set => Set(ref model.zippedContent, value);
        }

        /// <summary>
        /// Full name of a BGEncryptor implementation (null or empty for none); throws if the type is not found or is not an encryptor
        /// </summary>
        public string EncryptorType
        {
            get => model.encryptorType;
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    var type = BGUtil.GetType(value);
                    if (type == null) throw new BGException("Encryptor type $ is not found", value);
                    if (!typeof(BGEncryptor).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface)
                        throw new BGException("Type $ does not implement $ interface", value, typeof(BGEncryptor).FullName);
                }

                Set(ref model.encryptorType, string.IsNullOrEmpty(value) ? null : value);
            }
        }

        public string EncryptorConfig
        {
            get => model.encryptorConfig;
            set => Set(ref model.encryptorConfig, value);
        }

        public bool EncryptSaveLoadAddon
        {
            get => model.encryptSaveLoadAddon;
            set => Set(ref model.encryptSaveLoadAddon, value);
        }

        /// <summary>
        /// A new instance of the chosen encryptor (null if none is chosen)
        /// </summary>
        public BGEncryptor Encryptor => string.IsNullOrEmpty(model.encryptorType) ? null : BGUtil.Create<BGEncryptor>(BGUtil.GetType(model.encryptorType));

        /// <summary>
        /// True if the database file's content after the add-ons is written in another form than the plain binary one
        /// (JSON, zipped or encrypted)
        /// </summary>
        public bool ChangesContent => model.format != FormatEnum.Binary || model.zippedContent || !string.IsNullOrEmpty(model.encryptorType);

        /// <summary>
        /// The content as it goes to the file: zipped (if set), then encrypted (if an encryptor is chosen)
        /// </summary>
        public byte[] Encode(byte[] content)
        {
            var result = new ArraySegment<byte>(content);
            if (model.zippedContent)
            {
                using (var stream = new MemoryStream())
                {
                    using (var zip = new GZipStream(stream, CompressionLevel.Optimal, true)) zip.Write(result.Array, result.Offset, result.Count);
                    result = new ArraySegment<byte>(stream.ToArray());
                }
            }

            var encryptor = EncryptorOrError;
            if (encryptor != null) result = encryptor.Encrypt(result, model.encryptorConfig);
            return result.Offset == 0 && result.Count == result.Array.Length ? result.Array : result.ToArray();
        }

        /// <summary>
        /// The content as it was before Encode: decrypted (if an encryptor is chosen), then unzipped (if set)
        /// </summary>
        public ArraySegment<byte> Decode(ArraySegment<byte> content)
        {
            var encryptor = EncryptorOrError;
            if (encryptor != null) content = encryptor.Decrypt(content, model.encryptorConfig);
            if (!model.zippedContent) return content;
            using (var source = new MemoryStream(content.Array, content.Offset, content.Count))
            using (var zip = new GZipStream(source, CompressionMode.Decompress))
            using (var result = new MemoryStream())
            {
                zip.CopyTo(result);
                return new ArraySegment<byte>(result.ToArray());
            }
        }

        private BGEncryptor EncryptorOrError
        {
            get
            {
                if (string.IsNullOrEmpty(model.encryptorType)) return null;
                var type = BGUtil.GetType(model.encryptorType);
                if (type == null) throw new BGException("Encryptor type $ is not found", model.encryptorType);
                return BGUtil.Create<BGEncryptor>(type);
            }
        }

        private void Set<T>(ref T field, T value)
        {
            if (Equals(field, value)) return;
            field = value;
            Repo?.Events.FireAnyChange();
        }

        public override string ConfigToString() => JsonUtility.ToJson(model);

        public override void ConfigFromString(string config) => model = string.IsNullOrEmpty(config) ? new Model() : JsonUtility.FromJson<Model>(config) ?? new Model();
    }
}
