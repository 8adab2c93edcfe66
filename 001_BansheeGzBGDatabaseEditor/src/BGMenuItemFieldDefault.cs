/*
 * Base for field menu items. Subclasses must supply the name and the action, and IsOn and
 * IsDisabled default to false.
 */
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
  public abstract class BGMenuItemFieldDefault : BGMenuItemField, BGMenuItemI<BGField>
  {
    public abstract string GetMenuName(BGField field);
    public abstract void Run(BGField field);

    public virtual bool IsOn(BGField field)
    {
      return false;
    }

    public virtual bool IsDisabled(BGField field)
    {
      return false;
    }
  }
}
