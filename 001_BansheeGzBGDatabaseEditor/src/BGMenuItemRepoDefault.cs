/*
 * Base for repository menu items. It leaves the name and action abstract and reports off and
 * enabled by default.
 */
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
  public abstract class BGMenuItemRepoDefault : BGMenuItemRepo, BGMenuItemI<BGRepo>
  {
    public abstract string GetMenuName(BGRepo repo);
    public abstract void Run(BGRepo repo);

    public virtual bool IsOn(BGRepo repo)
    {
      return false;
    }

    public virtual bool IsDisabled(BGRepo repo)
    {
      return false;
    }
  }
}
