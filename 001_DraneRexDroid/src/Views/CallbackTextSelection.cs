/*
 * Action-mode callback for text selection that raises static start and end events around the
 * selection toolbar and removes some of its menu entries. OnPrepareActionMode logs an analytics
 * call each time it runs. It then walks the menu from last to first, removing the item whose
 * intent targets one dictionary package and the item whose resource entry name is "shareText".
 * Because the events are static, every subscriber hears selections from every view that uses this
 * callback.
 */
using Android.Content;
using Android.Views;
using DraneRex.Shared.Helpers;
using DraneRex.Shared.Interfaces;
using System;

namespace DraneRex.Droid.Views
{
    public class CallbackTextSelection : ActionMode.Callback2
    {
        /// <summary>
        /// Static, so these events are shared by all instances; a subscriber stays referenced until
        /// it unsubscribes.
        /// </summary>
        public static event EventHandler TextSelectionStart;
        public static event EventHandler TextSelectionEnd;

        public override bool OnCreateActionMode(ActionMode mode, IMenu menu)
        {
            TextSelectionStart?.Invoke(this, new EventArgs());
            // Returning true lets the action mode be created.
            return true;
        }

        public override bool OnPrepareActionMode(ActionMode mode, IMenu menu)
        {
            // The service is resolved and called on every prepare pass, not only on the first.
            var service = ServiceContainer.Resolve<IFirebaseAnalyticsService>();
            service.LogFirstTextToolbarSelection();

            if (menu != null)
            {
                // Walking backwards means removing an item does not shift the indexes still to be
                // visited.
                for (var i = menu.Size() - 1; i >= 0; i--)
                {
                    IMenuItem item = menu.GetItem(i);
                    Intent intent = item?.Intent;
                    
                    if (intent != null)
                    {
                        if (intent.Component != null && intent.Component.PackageName != null && intent.Component.PackageName == "com.diotek.sec.lookup.dictionary" && item != null)
                        {
                            // Remove: ALSO RECOMMENDED (Dictionary & Thesaurus toolbar button)
                            menu.RemoveItem(item.ItemId);
                        }
                    }
                    else if (item != null)
                    {
                        // Stays null when the item id has no resource entry, and the item is then
                        // kept.
                        string resourceName = null;
                        try
                        {
                            resourceName = Android.App.Application.Context.Resources?.GetResourceEntryName(item.ItemId);
                        }
                        catch (Android.Content.Res.Resources.NotFoundException)
                        {
                            // Item ids without a resource entry (such as zero) cannot be the share item.
                        }

                        // SHARE button (no Intent hence no component package name to identify it)
                        if (resourceName != null && resourceName == "shareText")
                        {
                            menu.RemoveItem(item.ItemId);
                        }
                    }
                }
            }

            // Returns false even after items were removed.
            return false;
        }

        public override bool OnActionItemClicked(ActionMode mode, IMenuItem item)
        {
            // False leaves item clicks to the default menu handling.
            return false;
        }

        public override void OnDestroyActionMode(ActionMode mode)
        {
            // Raised when the selection toolbar closes.
            TextSelectionEnd?.Invoke(this, new EventArgs());
        }
    }
}
