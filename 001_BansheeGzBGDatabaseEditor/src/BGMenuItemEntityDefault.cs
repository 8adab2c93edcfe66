/*
 * Base for entity menu items. Subclasses give the menu name and the action, while IsOn and
 * IsDisabled return false unless they are overridden.
 */
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
  public abstract class BGMenuItemEntityDefault : BGMenuItemEntity, BGMenuItemI<BGEntity>
  {
    public abstract string GetMenuName(BGEntity entity);
    public abstract void Run(BGEntity entity);

    public virtual bool IsOn(BGEntity entity)
    {
      return false;
    }

    public virtual bool IsDisabled(BGEntity entity)
    {
      return false;
    }
  }
}
