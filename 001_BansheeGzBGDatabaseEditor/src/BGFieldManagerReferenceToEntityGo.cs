/*
 * Editor manager for a single BGEntityGo reference field. Its add dialog shows an error box
 * marking the field as deprecated, yet AddField still creates a BGFieldReferenceToEntityGo for the
 * given meta and name.
 */
using UnityEditor;

namespace BansheeGz.BGDatabase.Editor
{
	public class BGFieldManagerReferenceToEntityGo : BGFieldManagerReferenceA<BGEntityGo>
	{
		public override AddHandler GetAddHandler()
		{
			return new AddHandlerEntityGo();
		}


		internal class AddHandlerEntityGo : AddHandler
		{
			public override void OnGui(BGMetaEntity meta, System.Type fieldType)
			{
				BGEditorUtility.HelpBox(
					"This field is deprecated! Use 'objectReference' field instead!",
					MessageType.Error);
			}

			public override void AddField(BGMetaEntity meta, string name, System.Type fieldType)
			{
				new BGFieldReferenceToEntityGo(meta, name);
			}
		}
	}
}
