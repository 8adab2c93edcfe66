/*
 * Editor manager for a list-of-BGEntityGo reference field. Its add dialog shows an error box
 * marking the field as deprecated, yet AddField still creates a BGFieldReferenceToEntityGoList for
 * the given meta and name.
 */
using UnityEditor;

namespace BansheeGz.BGDatabase.Editor
{
	public class BGFieldManagerReferenceToEntityGoList : BGFieldManagerReferenceA<System.Collections.Generic.List<BGEntityGo>>
	{
		public override AddHandler GetAddHandler()
		{
			return new AddHandlerEntityGoList();
		}


		internal class AddHandlerEntityGoList : AddHandler
		{
			public override void OnGui(BGMetaEntity meta, System.Type fieldType)
			{
				BGEditorUtility.HelpBox(
					"This field is deprecated! Use 'objectListReference' field instead!",
					MessageType.Error);
			}

			public override void AddField(BGMetaEntity meta, string name, System.Type fieldType)
			{
				new BGFieldReferenceToEntityGoList(meta, name);
			}
		}
	}
}
