using UnityEditor;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// The true flag also applies this editor to subclasses of the localization component.
    /// </summary>
    [CustomEditor(typeof(BGLocalizationGoA), true)]
    public class BGEditorLocalizationGo : BGEditorEntityGo
    {
        public BGEditorLocalizationGo()
        {
        }
    }
}
