using System;
using System.Collections.Generic;
using System.Text;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Validates a unique key during a validation pass: each row whose values of the key's fields repeat those of an
    /// earlier row is reported to the row's logs, and Finish reports the count to the database and table logs.
    /// </summary>
    public class BGKeyValidator
    {
        private readonly BGKey key;
        private readonly Dictionary<string, BGEntity> value2Entity = new Dictionary<string, BGEntity>();
        private int duplicates;

        public BGKeyValidator(BGKey key)
        {
            this.key = key ?? throw new BGException("Can not create validator: key is null");
        }

        public void Validate(BGEntity entity, Func<BGValidationLog[]> logsProvider)
        {
            if (!key.IsUnique || key.CountFields == 0) return;

            var builder = new StringBuilder();
            key.ForEachField(field => builder.Append(field.ToString(entity.Index)).Append('\u0001'));
            var value = builder.ToString();

            if (value2Entity.TryGetValue(value, out var first))
            {
                duplicates++;
                BGValidator.Add(logsProvider(), "Unique key [$]: row #$ [$] has the same values as row #$ [$]", key.FullName, entity.Index, entity.FullName, first.Index, first.FullName);
            }
            else value2Entity.Add(value, entity);
        }

        public void Finish(BGValidationLog databaseLog, BGValidationLog metaLog)
        {
            if (duplicates > 0) BGValidator.Add(new[] {databaseLog, metaLog}, "Unique key [$] has $ rows with duplicate values", key.FullName, duplicates);
            value2Entity.Clear();
            duplicates = 0;
        }
    }
}
