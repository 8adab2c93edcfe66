namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Template binder: writes a text with placeholders {Table.field.row} filled with the cells' values into a
    /// string field or property of a component on the same game object.
    /// </summary>
    public class BGDataBinderTemplateGo : BGDataBinderSingleGoA<BGDBTemplate>
    {
        public string Template
        {
            get => Binder.Template;
            set => Binder.Template = value;
        }
    }
}
