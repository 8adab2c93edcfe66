/*
 * Serializable editor view model for a named list of meta ids with a hidden subset, where equality
 * and hashing depend only on Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BansheeGz.BGDatabase;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
	[Serializable]
	public class BGMetaListViewModel
	{

		public string Id;
		public string Name;
		public List<string> Objects=new List<string>();
		public List<string> Hidden=new List<string>();

		/// <summary>
		/// Hidden stores ids as strings, so the meta's Id is converted with ToString before lookup;
		/// a null Hidden list means nothing is hidden.
		/// </summary>
		public bool IsHidden(BGMetaEntity meta) => Hidden != null && Hidden.Contains(meta.Id.ToString());

		protected bool Equals(BGMetaListViewModel other)
		{
			return Id == other.Id;
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj))
				return false;
			if (ReferenceEquals(this, obj))
				return true;
			if (obj.GetType() != this.GetType())
				return false;
			return Equals((BGMetaListViewModel)obj);
		}

		public override int GetHashCode()
		{
			// Throws if Id is null.
			return Id.GetHashCode();
		}

		public static bool operator ==(BGMetaListViewModel left, BGMetaListViewModel right)
		{
			// Static object.Equals returns true for two nulls and false when only one is null;
			// otherwise it calls the Id-based override.
			return Equals(left, right);
		}

		public static bool operator !=(BGMetaListViewModel left, BGMetaListViewModel right)
		{
			return !Equals(left, right);
		}
	}


}
