// Stand-in for the AndroidX libraries the app uses: AppCompat (activity, dialog fragment, text view),
// Fragment (DialogFragment, FragmentManager, FragmentTransaction), RecyclerView, and Core
// (ContextCompat, ConfigurationCompat). Showing and dismissing a dialog are posted, as Android does.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Activity
    {
        public AppCompatActivity()
        {
            SupportFragmentManager = new FragmentManager(this);
        }

        public FragmentManager SupportFragmentManager { get; }
    }

    public class AppCompatDialogFragment : DialogFragment
    {
    }
}

namespace AndroidX.AppCompat.Widget
{
    public class AppCompatTextView : TextView
    {
        public AppCompatTextView(Context context) : base(context) { }
        public AppCompatTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        /// <summary>
        /// The defStyleAttr argument is dropped here, so no default style is applied, whereas on
        /// Android the view reads its default attributes from that style attribute.
        /// </summary>
        public AppCompatTextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
    }
}

namespace AndroidX.Fragment.App
{
    public class FragmentManager : Java.Lang.Object
    {
        internal readonly List<DialogFragment> Shown = new List<DialogFragment>();

        internal FragmentManager(Activity activity) { Activity = activity; }

        internal Activity Activity { get; }

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

        internal void DismissAll()
        {
            foreach (var dialog in Shown.ToArray())
            {
                dialog.Dismiss();
            }
        }
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        internal FragmentTransaction(FragmentManager manager) { Manager = manager; }

        internal FragmentManager Manager { get; }
    }

    /// <summary>A dialog window with the fragment's view, attached while it is shown.</summary>
    public class DialogFragment : Java.Lang.Object
    {
        FragmentManager manager;
        bool dismissed;

        public Dialog Dialog { get; private set; }

        public Bundle Arguments { get; set; }

        public bool Cancelable { get; set; } = true;

        public string Tag { get; private set; }

        public Activity Activity => manager?.Activity;

        public virtual void OnCreate(Bundle savedInstanceState) { }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;

        public virtual void OnResume() { }

        public virtual void OnPause() { }

        public virtual void OnCancel(IDialogInterface dialog) { }

        public virtual void OnDismiss(IDialogInterface dialog) { }

        public virtual void OnDestroy() { }

        public virtual void OnDetach() { }

        public void StartActivity(Intent intent) => Activity.StartActivity(intent);

        public int Show(FragmentTransaction transaction, string tag)
        {
            manager = transaction.Manager;
            Tag = tag;
            dismissed = false;
            AndroidHost.Post(() =>
            {
                if (dismissed)
                {
                    return;
                }
                manager.Shown.Add(this);
                OnCreate(null);
                Dialog = new Dialog(Activity);
                var view = OnCreateView(LayoutInflater.From(Activity), null, null);
                if (view != null)
                {
                    Dialog.Window.Content.AddView(view);
                }
                Dialog.Window.Attach();
                OnResume();
            });
            return 0;
        }

        /// <summary>The window goes at once; the fragment hears of it on the next turn. Dismissed
        /// before its show has run, it never appears.</summary>
        public void Dismiss()
        {
            if (manager == null || dismissed)
            {
                return;
            }
            dismissed = true;
            if (!manager.Shown.Remove(this))
            {
                return;
            }
            Dialog.Window.Detach();
            AndroidHost.Post(() =>
            {
                OnDismiss(Dialog);
                OnPause();
                OnDestroy();
                OnDetach();
            });
        }

        /// <summary>Back or a tap outside a cancelable dialog.</summary>
        internal void Cancel()
        {
            AndroidHost.Post(() => OnCancel(Dialog));
            Dismiss();
        }
    }
}

namespace AndroidX.RecyclerView.Widget
{
    /// <summary>Holds one row per item, made and bound by the adapter, one under another.</summary>
    public class RecyclerView : ViewGroup
    {
        Adapter adapter;
        bool rebuildPosted;

        public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        /// <summary>
        /// The layout manager is ignored in this stub and rows always stack vertically, whereas on
        /// Android RecyclerView measures and places its children through the layout manager it is
        /// given.
        /// </summary>
        public void SetLayoutManager(LayoutManager layout) { }

        public void SetAdapter(Adapter adapter)
        {
            if (this.adapter != null)
            {
                this.adapter.Recycler = null;
            }
            this.adapter = adapter;
            if (adapter != null)
            {
                adapter.Recycler = this;
            }
            PostRebuild();
        }

        /// <summary>
        /// Does nothing in this stub, unlike RecyclerView, which scrolls so that the item at the
        /// given position becomes visible.
        /// </summary>
        public void ScrollToPosition(int position) { }

        internal void PostRebuild()
        {
            if (!rebuildPosted)
            {
                rebuildPosted = true;
                AndroidHost.Post(() =>
                {
                    rebuildPosted = false;
                    RemoveAllViews();
                    // A view holder is created and bound for every item on each rebuild and none
                    // is reused, whereas RecyclerView creates holders only for the rows it shows
                    // and recycles them as it scrolls.
                    for (int i = 0; adapter != null && i < adapter.ItemCount; i++)
                    {
                        var holder = adapter.OnCreateViewHolder(this, adapter.GetItemViewType(i));
                        holder.AbsoluteAdapterPosition = i;
                        adapter.OnBindViewHolder(holder, i);
                        AddView(holder.ItemView);
                    }
                });
            }
        }

        internal override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new MarginLayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);

        internal override ViewGroup.LayoutParams ConvertLayoutParams(ViewGroup.LayoutParams lp) => lp as MarginLayoutParams ?? new MarginLayoutParams(lp);

        internal override ViewGroup.LayoutParams GenerateLayoutParams(Attrs attrs) => new MarginLayoutParams(attrs);

        internal override (int Width, int Height) MeasureContent(int width, int height) => MeasureLine(width, height, true);

        internal override void LayoutChildren() => LayoutLine(true);

        public abstract class LayoutManager : Java.Lang.Object
        {
        }

        public abstract class Adapter : Java.Lang.Object
        {
            internal RecyclerView Recycler { get; set; }

            public abstract int ItemCount { get; }

            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);

            public abstract void OnBindViewHolder(ViewHolder holder, int position);

            public virtual int GetItemViewType(int position) => 0;

            public void NotifyDataSetChanged() => Recycler?.PostRebuild();
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            public ViewHolder(View itemView)
            {
                ItemView = itemView ?? throw new ArgumentException("itemView may not be null");
            }

            public View ItemView { get; }

            public int AbsoluteAdapterPosition { get; internal set; } = -1;
        }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public LinearLayoutManager(Context context) { }
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static int GetColor(Context context, int id) => context.Resources.GetColor(id);
    }
}

namespace AndroidX.Core.OS
{
    public static class ConfigurationCompat
    {
        /// <summary>
        /// The configuration argument is ignored and the tags come from AndroidHost.Locales,
        /// whereas on Android the locales are read from the given configuration.
        /// </summary>
        public static LocaleListCompat GetLocales(Configuration configuration) => new LocaleListCompat(AndroidHost.Locales);
    }

    public class LocaleListCompat : Java.Lang.Object
    {
        readonly string tags;

        internal LocaleListCompat(string tags) { this.tags = tags; }

        public string ToLanguageTags() => tags;
    }
}
