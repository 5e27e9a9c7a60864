// Stand-in of the Windows Phone 8 platform: Application.LoadComponent's reader, which builds a page's elements from its embedded .xaml.
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Xml.Linq;

namespace Microsoft.Phone
{
    class Xaml
    {
        internal static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        object root;
        object data;

        internal static void Load(object component, Uri uri)
        {
            string path = uri.OriginalString;
            new Xaml { root = component }.Fill(component, Read(component.GetType().Assembly, path.Substring(path.IndexOf("component/") + 10)));
        }

        internal static XElement Read(Assembly assembly, string name) => XDocument.Load(assembly.GetManifestResourceStream(name)).Root;

        internal static object Load(DataTemplate template, object item) => new Xaml { root = template.Root, data = item }.Create(template.Content);

        object Create(XElement e)
        {
            string ns = e.Name.NamespaceName;
            ns = ns.StartsWith("clr-namespace:") ? ns.Substring(14).Split(';')[0] : "System.Windows";
            Type type = new[] { typeof(Xaml).Assembly, root.GetType().Assembly }.SelectMany(a => a.GetTypes()).First(t => t.Name == e.Name.LocalName && (t.Namespace ?? "").StartsWith(ns));
            object o = Activator.CreateInstance(type);
            if (o is DataTemplate template)
            {
                template.Root = root;
                template.Content = e.Elements().First();
            }
            else Fill(o, e);
            return o;
        }

        void Fill(object o, XElement e)
        {
            Type type = o.GetType();
            foreach (XAttribute a in e.Attributes())
            {
                if (a.Name == X + "Name") ((FrameworkElement)root).Names[a.Value] = o;
                EventInfo ev = type.GetEvent(a.Name.LocalName);
                PropertyInfo p = type.GetProperty(a.Name.LocalName);
                if (ev != null) ev.AddEventHandler(o, Delegate.CreateDelegate(ev.EventHandlerType, root, a.Value));
                else if (p != null && p.CanWrite) p.SetValue(o, Value(a.Value, p.PropertyType));
            }
            foreach (XElement c in e.Elements())
            {
                string[] parts = c.Name.LocalName.Split('.');
                if (parts.Length > 1)
                {
                    PropertyInfo p = type.GetProperty(parts[1]);
                    if (p == null) continue;
                    foreach (XElement v in c.Elements())
                    {
                        object child = Create(v), value = p.GetValue(o);
                        if (value is IDictionary d) d[v.Attribute(X + "Key").Value] = child;
                        else if (value is IList l) l.Add(child);
                        else p.SetValue(o, child);
                    }
                }
                else if (o is Panel panel) panel.Children.Add((UIElement)Create(c));
                else ((ContentControl)o).Content = Create(c);
            }
        }

        object Value(string s, Type t)
        {
            if (s.StartsWith("{"))
            {
                string last = s.Split(' ').Last().TrimEnd('}');
                if (s.StartsWith("{Binding Source")) return ((CollectionViewSource)((FrameworkElement)root).Resources[last]).View;
                // This stub copies the item's property once, as a string, whereas the platform
                // creates a live binding that follows later changes.
                if (s.StartsWith("{Binding")) return Convert.ToString(data.GetType().GetProperty(last).GetValue(data));
                // Only the root element's resources are searched here, while the platform also
                // searches parent and application resources.
                return ((FrameworkElement)root).Resources[last];
            }
            if (t.IsAssignableFrom(typeof(string))) return s;
            if (t == typeof(Thickness))
            {
                // Exactly four values are required here, whereas the platform also accepts one
                // uniform value or two values.
                double[] n = s.Split(',').Select(double.Parse).ToArray();
                return new Thickness(n[0], n[1], n[2], n[3]);
            }
            return TypeDescriptor.GetConverter(t).ConvertFromInvariantString(s);
        }
    }
}
