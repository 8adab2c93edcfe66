/*
 * Generic menu item giving a name, on-state, disabled-state and run action for a target object.
 */
namespace BansheeGz.BGDatabase.Editor
{
    public interface BGMenuItemI<T>
    {
        string GetMenuName(T @object);
        bool IsOn(T @object);
        bool IsDisabled(T @object);
        void Run(T @object);
    }
}
