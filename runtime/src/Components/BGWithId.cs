using System.Collections.Generic;
using UnityEngine;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Gives a scene object an id, so reference fields (BGFieldReferenceA) can point to it.
    /// </summary>
    public class BGWithId : MonoBehaviour
    {
        /// <summary>
        /// The id in string form (serialized)
        /// </summary>
        public string IdString;

        public BGId Id
        {
            get => BGId.TryParse(IdString, out var id) ? id : BGId.Empty;
            set => IdString = value.ToString();
        }

        /// <summary>
        /// First loaded object with the id (null if none)
        /// </summary>
        public static BGWithId Get(BGId id)
        {
            if (id.IsEmpty) return null;
            foreach (var withId in FindObjectsOfType<BGWithId>(true))
                if (withId.Id == id)
                    return withId;
            return null;
        }

        /// <summary>
        /// All loaded objects with the id
        /// </summary>
        public static List<BGWithId> GetAll(BGId id)
        {
            var result = new List<BGWithId>();
            if (id.IsEmpty) return result;
            foreach (var withId in FindObjectsOfType<BGWithId>(true))
                if (withId.Id == id)
                    result.Add(withId);
            return result;
        }
    }
}
