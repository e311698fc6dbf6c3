/*
 * Mutable data holder for one dashboard menu entry, with all properties settable after
 * construction.
 */
using System;

namespace DALSATRA
{
    public class DashboardMenuItem
    {
        public DashboardMenuItem()
        {
         
        }
        public int Id { get; set; }
        public string MenuItemIcon { get; set; }
        public string MenuItemTitle { get; set; }
        /// <summary>
        /// Stores a Type, not an instance; nothing here validates or instantiates it.
        /// </summary>
        public Type TargetType { get; set; }
    }
}
