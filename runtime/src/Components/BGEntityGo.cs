using UnityEngine;
using UnityEngine.Events;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Binds a scene object to a row of the default database (by table id and row id, or to the
    /// first row of the table with InitWithFirst).
    /// </summary>
    public class BGEntityGo : MonoBehaviour
    {
        /// <summary>
        /// Fired after the bound row changes
        /// </summary>
        public class EntityChangeEvent : UnityEvent<BGEntityGo>
        {
        }

        [SerializeField] private string metaIdString;
        [SerializeField] private string entityIdString;
        [SerializeField] private bool initWithFirst;

        private EntityChangeEvent onEntityChange;

        public EntityChangeEvent OnEntityChange => onEntityChange ?? (onEntityChange = new EntityChangeEvent());

        public BGId MetaId => BGId.TryParse(metaIdString, out var id) ? id : BGId.Empty;

        public BGId EntityId => BGId.TryParse(entityIdString, out var id) ? id : BGId.Empty;

        /// <summary>
        /// Bind to the table's first row instead of a row id
        /// </summary>
        public bool InitWithFirst
        {
            get => initWithFirst;
            set => initWithFirst = value;
        }

        /// <summary>
        /// The only table this component may be bound to (null: any; subclasses for one table override it)
        /// </summary>
        public virtual BGMetaEntity MetaConstraint => null;

        /// <summary>
        /// The bound table (null if not found; the MetaConstraint table if there is one); setting another table unbinds the row
        /// </summary>
        public BGMetaEntity Meta
        {
            get => MetaConstraint ?? (MetaId.IsEmpty ? null : BGRepo.I.GetMeta(MetaId));
            set
            {
                var newId = value == null ? null : value.Id.ToString();
                if (string.Equals(newId, metaIdString)) return;
                metaIdString = newId;
                entityIdString = null;
                OnEntityChange.Invoke(this);
            }
        }

        /// <summary>
        /// The bound row (null if not found); setting it binds the object to the row and fires OnEntityChange
        /// </summary>
        public BGEntity Entity
        {
            get
            {
                var meta = Meta;
                if (meta == null) return null;
                if (initWithFirst) return meta.CountEntities == 0 ? null : meta.GetEntity(0);
                return EntityId.IsEmpty ? null : meta.GetEntity(EntityId);
            }
            set
            {
                if (value != null) metaIdString = value.MetaId.ToString();
                entityIdString = value == null ? null : value.Id.ToString();
                OnEntityChange.Invoke(this);
            }
        }
    }
}
