// Stand-in for Android.Views.LayoutInflater: builds views from the app's layout XML. A tag is a
// framework class (LinearLayout, TextView...) or a full class name (the app's own views,
// androidx.recyclerview.widget.RecyclerView, SkiaSharp.Views.Android.SKGLTextureView...), matched
// without regard to case among the loaded assemblies and made through its (Context, IAttributeSet)
// constructor; each child gets layout params of its parent's type.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Util;

namespace Android.Views
{
    public class LayoutInflater : Java.Lang.Object
    {
        static readonly Dictionary<string, ConstructorInfo> constructors = new Dictionary<string, ConstructorInfo>();
        readonly Context context;

        LayoutInflater(Context context) { this.context = context; }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var xml = context.Resources.GetXml(resource);
            var view = Create(xml);
            var lp = root?.GenerateLayoutParams(new Attrs(xml));
            InflateChildren(xml, view as ViewGroup);
            if (root != null && attachToRoot)
            {
                root.AddView(view, lp);
                return root;
            }
            if (lp != null)
            {
                view.LayoutParameters = lp;
            }
            return view;
        }

        void InflateChildren(XElement parent, ViewGroup group)
        {
            foreach (var e in parent.Elements())
            {
                var view = Create(e);
                var lp = group.GenerateLayoutParams(new Attrs(e));
                InflateChildren(e, view as ViewGroup);
                group.AddView(view, lp);
            }
        }

        View Create(XElement e)
        {
            string tag = e.Name.LocalName;
            ConstructorInfo ctor;
            lock (constructors)
            {
                if (!constructors.TryGetValue(tag, out ctor))
                {
                    // Tags such as include and merge get no special handling here, unlike
                    // Android's inflater; they are looked up like any other class name.
                    var names = tag.Contains('.') ? new[] { tag } : new[] { "Android.Widget." + tag, "Android.Views." + tag };
                    var type = AppDomain.CurrentDomain.GetAssemblies()
                        .Where(a => !a.IsDynamic)
                        .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException ex) { return ex.Types.Where(t => t != null); } })
                        .FirstOrDefault(t => typeof(View).IsAssignableFrom(t) && names.Any(n => string.Equals(t.FullName, n, StringComparison.OrdinalIgnoreCase)));
                    ctor = type?.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) })
                        ?? throw new InvalidOperationException($"Binary XML: Error inflating class {tag}");
                    constructors[tag] = ctor;
                }
            }
            // A constructor's exception comes out unwrapped, and a class that is not found gives
            // InvalidOperationException; Android's inflater reports both cases as an
            // InflateException.
            return (View)ctor.Invoke(BindingFlags.DoNotWrapExceptions, null, new object[] { context, new Attrs(e) }, null);
        }
    }
}
