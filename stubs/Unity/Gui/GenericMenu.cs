// Stands in for UnityEditor.GenericMenu: a shown menu picks the item of the host's `choose` step (queued before, or the next one).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityStub;

namespace UnityEditor
{
    public sealed class GenericMenu
    {
        public delegate void MenuFunction();

        public delegate void MenuFunction2(object userData);

        private class Item
        {
            public string Path;
            public bool On;
            public bool Enabled;
            public bool Separator;
            public MenuFunction Func;
            public MenuFunction2 Func2;
            public object UserData;
        }

        private readonly List<Item> items = new List<Item>();

        public void AddItem(GUIContent content, bool on, MenuFunction func)
        {
            items.Add(new Item {Path = content?.text ?? "", On = on, Enabled = true, Func = func});
        }

        public void AddItem(GUIContent content, bool on, MenuFunction2 func, object userData)
        {
            items.Add(new Item {Path = content?.text ?? "", On = on, Enabled = true, Func2 = func, UserData = userData});
        }


        public void AddDisabledItem(GUIContent content)
        {
            items.Add(new Item {Path = content?.text ?? "", Enabled = false});
        }

        public void AddDisabledItem(GUIContent content, bool on)
        {
            items.Add(new Item {Path = content?.text ?? "", On = on, Enabled = false});
        }

        public void AddSeparator(string path)
        {
            items.Add(new Item {Path = path ?? "", Separator = true});
        }

        public void ShowAsContext()
        {
            Show();
        }

        public void DropDown(Rect position)
        {
            Show();
        }

        private string Listing() => string.Join(" | ", items.Where(i => !i.Separator).Select(i => (i.Enabled ? "" : "(disabled) ") + (i.On ? "* " : "") + i.Path));

        /// <summary>a `choose` step queued already picks now (its callback runs after the window is drawn, as the engine does); else the menu waits for the next `choose`</summary>
        private void Show()
        {
            if (HostState.TakeChoose(out var path))
            {
                var item = Find(path);
                if (item != null) HostState.Later.Add(() => Invoke(item));
                return;
            }

            Console.WriteLine("[Menu] " + Listing());
            HostState.PendingMenu = chosen =>
            {
                var item = Find(chosen);
                if (item == null) return false;
                Invoke(item);
                return true;
            };
        }

        private Item Find(string path)
        {
            var item = items.FirstOrDefault(i => !i.Separator && string.Equals(i.Path, path, StringComparison.Ordinal));
            if (item == null)
            {
                HostState.Fail("menu has no item '" + path + "' (items: " + Listing() + ")");
                return null;
            }

            if (!item.Enabled)
            {
                HostState.Fail("menu item '" + path + "' is disabled");
                return null;
            }

            return item;
        }

        private static void Invoke(Item item)
        {
            if (item.Func != null) item.Func();
            else item.Func2?.Invoke(item.UserData);
        }
    }

    public static class GenericMenuExtensions
    {
        /// <summary>the callers pass a one-argument callback without user data: it gets null. An extension, so a
        /// parameterless anonymous method still picks the engine's own MenuFunction overload.</summary>
        public static void AddItem(this GenericMenu menu, GUIContent content, bool on, GenericMenu.MenuFunction2 func)
        {
            menu.AddItem(content, on, func, null);
        }
    }
}
