/*
 * Fills a WPF menu item collection with speed-limit choices and wires each choice to callbacks the
 * caller supplies. The menu keeps no state of its own: the value of each choice lives only in that
 * item's Tag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using easy.vpn.BO;

namespace lanlevex.BO
{
    public sealed class ContextMenuHelper
    {
        /// <summary>
        /// Rebuilds the speed-limit menu: an unlimited entry that clears the limit, then powers of two from
        /// 128 to 8192, plus the current limit if it is positive and not already listed, all sorted
        /// ascending.
        /// </summary>
        public static void BuildMenu(ItemCollection items, bool isActive, int currentLimit, Func<bool> isEnabledCallback, Func<int, bool> selectCallback)
        {
            MenuItem menuItem = null;
            // Clearing first lets the same collection be rebuilt on every call without duplicate
            // entries.
            items.Clear();
            menuItem = new MenuItem();
            menuItem.Header = Misc.Format(global::ninja.LanguageEngine.GetInstance().TranslationByKey(StringTable.Get(-1412743839)));
            menuItem.Click += delegate
            {
                isEnabledCallback();
            };
            // The first item is usable only while a limit is active, and the return value of its
            // callback is ignored.
            menuItem.IsEnabled = isActive;
            items.Add(menuItem);
            items.Add(new Separator());
            List<int> list = new List<int>();
            int num = 128;
            bool flag = false;
            // Doubling from 128 stops once the value reaches 16384, the first power of two over
            // 10240, which leaves seven fixed steps.
            while (num < 10240)
            {
                list.Add(num);
                if (num == currentLimit)
                {
                    flag = true;
                }
                num *= 2;
            }
            // A current limit of 3000 with isActive true is appended and sorts between 2048 and
            // 4096; with isActive false, or a limit of zero or below, nothing is added.
            if (!flag && currentLimit != 0 && isActive && currentLimit > 0)
            {
                list.Add(currentLimit);
            }
            list = (from x in list
                    orderby x
                    select x).ToList();
            foreach (int item in list)
            {
                menuItem = new MenuItem();
                string text = string.Format(StringTable.Get(-1412743813), item);
                // Values of 1024 and up use the second format with the value divided by 1024, so
                // 3000 is passed in as about 2.93.
                if (item >= 1024)
                {
                    text = string.Format(StringTable.Get(-1412743864), (double)item / 1024.0);
                }
                menuItem.Header = text;
                menuItem.Tag = item;
                menuItem.Click += delegate(object a, RoutedEventArgs b)
                {
                    MenuItem menuItem2 = (MenuItem)a;
                    selectCallback((int)menuItem2.Tag);
                };
                // Only the entry equal to the current limit is ticked, and only while a limit is
                // active.
                if (currentLimit == item && isActive)
                {
                    menuItem.IsChecked = true;
                }
                items.Add(menuItem);
            }
        }
    }
}
