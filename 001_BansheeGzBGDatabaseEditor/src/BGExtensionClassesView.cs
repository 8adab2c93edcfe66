/*
 * Builds a generated partial interface for a view, with one property per field of the view's
 * delegate meta. Each property is typed by that field's builder and is get-only when the generator
 * treats the field as readonly. The interface is then added to the generated class of each
 * included meta, and addressables loader methods are attached.
 */
using System;

namespace BansheeGz.BGDatabase.Editor {
  public class BGExtensionClassesView : BGCodeGenInterface {
    public BGExtensionClassesView(BGExtensionClassesGenerator generator, BGMetaView view, BGCodeGenClasses classes) {
      InterfaceName = generator.Addon.GetMetaType(view.Name);
      IsPartial = true;

      Extends = new[] {typeof(BGAbstractEntityI).Name};

      Comment = view.Comment;

      view.DelegateMeta.ForEachField(field => {
        var fieldBuilder = BGExtensionClassesMeta.GetFieldBuilder(field.GetType(), field, generator.GetFieldName(field), generator);

        Add(new Property(generator.GetFieldName(field), fieldBuilder.Type, generator.IsReadonly(field) ? Property.PropertyTypeEnum.GetOnly : Property.PropertyTypeEnum.GetSet) {Comment = field.Comment});
      });

      foreach (var metaId in view.Mappings.IncludedMetas) {
        var meta = generator.Addon.Repo.GetMeta(metaId);
        // Included metas missing from the repo are skipped, and so are metas with no generated
        // class in classes.
        if (meta == null) {
          continue;
        }
        
        var className = generator.GetMetaClass(meta);
        var clazz = classes.GetClass(className);
        if (clazz != null) {
          clazz.Add(this);
        }
      }

      BGExtensionClassesAddressables.AddTo(this, view, generator.GetFieldName, "Index", "Id");
    }
  }
}
