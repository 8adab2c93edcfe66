/*
 * Base for meta menu items. A subclass provides the menu name and Run, and it inherits IsOn and
 * IsDisabled, which both report false.
 */
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
  public abstract class BGMenuItemMetaDefault : BGMenuItemMeta, BGMenuItemI<BGMetaEntity>
  {
    public abstract string GetMenuName(BGMetaEntity meta);
    public abstract void Run(BGMetaEntity meta);

    public virtual bool IsOn(BGMetaEntity meta)
    {
      return false;
    }

    public virtual bool IsDisabled(BGMetaEntity meta)
    {
      return false;
    }
  }
}
