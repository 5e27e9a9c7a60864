// Stand-in of the Windows Phone 8 platform: the Silverlight types (System.Windows.*) that the app calls. No rendering.
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Phone;

namespace System.Windows
{
    public enum Visibility { Visible, Collapsed }

    public record struct Thickness(double Left, double Top, double Right, double Bottom);

    public class UIElement
    {
        public Dispatcher Dispatcher => Deployment.Current.Dispatcher;
        public virtual Visibility Visibility { get; set; }
    }

    public class FrameworkElement : UIElement
    {
        internal Dictionary<string, object> Names = new();
        public string Name { get; set; }
        public object Tag { get; set; }
        public object DataContext;
        public Thickness Margin { get; set; }
        public double Height, Width;
        public Dictionary<object, object> Resources { get; } = new();
        public object FindName(string name) => Names.GetValueOrDefault(name);
    }

    public class DataTemplate
    {
        internal object Root;
        internal Xml.Linq.XElement Content;
    }

    public class RoutedEventArgs : EventArgs { }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class Application
    {
        public Application() { Current = this; }
        public static Application Current { get; private set; }
        public UIElement RootVisual;
        public List<object> ApplicationLifetimeObjects { get; } = new();
        public void Terminate() => Phone.Closed = true;
        public static void LoadComponent(object component, Uri resourceLocator) => Xaml.Load(component, resourceLocator);
    }

    public class Deployment
    {
        public static Deployment Current { get; } = new();
        public Dispatcher Dispatcher { get; } = new();
    }

    /// <summary>
    /// Runs queued actions on one background thread and, on an exception, prints it and marks the
    /// app closed; Silverlight's dispatcher runs on the UI thread and reports such exceptions
    /// through Application.UnhandledException.
    /// </summary>
    public class Dispatcher : SynchronizationContext
    {
        readonly BlockingCollection<Action> queue = new();
        int pending;

        public Dispatcher()
        {
            new Thread(() =>
            {
                SetSynchronizationContext(this);
                foreach (Action action in queue.GetConsumingEnumerable())
                {
                    try { action(); }
                    catch (Exception e) { Console.Error.WriteLine(e); Phone.Closed = true; }
                    OperationCompleted();
                }
            }) { IsBackground = true }.Start();
        }

        public void BeginInvoke(Action a)
        {
            OperationStarted();
            queue.Add(a);
        }

        public override void Post(SendOrPostCallback d, object state) => BeginInvoke(() => d(state));
        public override void OperationStarted() => Interlocked.Increment(ref pending);
        public override void OperationCompleted() => Interlocked.Decrement(ref pending);
        internal void WaitIdle() => SpinWait.SpinUntil(() => pending == 0);
    }

    public enum MessageBoxButton { OK, OKCancel }

    public enum MessageBoxResult { None, OK, Cancel }

    public static class MessageBox
    {
        public static MessageBoxResult Show(string text) => Show(text, "", MessageBoxButton.OK);
        /// <summary>
        /// Returns the Phone.Answer callback's reply instead of showing a dialog.
        /// </summary>
        public static MessageBoxResult Show(string text, string caption, MessageBoxButton button) => Phone.Answer(text, caption, button);
    }

    public static class Clipboard
    {
        static string text;
        public static void SetText(string value) => text = value;
        public static string GetText() => text;
    }
}

namespace System.Windows.Controls
{
    public class ContentControl : FrameworkElement
    {
        public object Content { get; set; }
    }

    public class UserControl : ContentControl { }

    public class Panel : FrameworkElement
    {
        public List<UIElement> Children { get; } = new();
    }

    public class Grid : Panel { }

    public class StackPanel : Panel { }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; }
    }

    public class TextBox : FrameworkElement
    {
        public string Text = "";
        public event Input.KeyEventHandler KeyUp;
        /// <summary>
        /// Sets the whole text at once and raises one KeyUp with no key data; a real TextBox gets
        /// KeyDown and KeyUp per key and raises TextChanged.
        /// </summary>
        internal void Type(string text)
        {
            Text = text;
            KeyUp?.Invoke(this, new());
        }
    }

    public class Button : ContentControl
    {
        public event RoutedEventHandler Click;
        internal void Tap() => Click?.Invoke(this, new());
    }

    public class ListBox : FrameworkElement
    {
        int selectedIndex = -1;
        public IEnumerable ItemsSource { get; set; }
        public DataTemplate ItemTemplate { get; set; }
        public event SelectionChangedEventHandler SelectionChanged;

        public int SelectedIndex
        {
            get => selectedIndex;
            // Raises SelectionChanged on every set, even for an unchanged index, and fills only
            // AddedItems; Silverlight raises it only on a change and also fills RemovedItems.
            set => SelectionChanged?.Invoke(this, new() { AddedItems = ItemsSource.Cast<object>().Skip(selectedIndex = value).Take(value < 0 ? 0 : 1).ToList() });
        }
    }

    public class SelectionChangedEventArgs : RoutedEventArgs { public IList AddedItems; }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);
}

namespace System.Windows.Controls.Primitives
{
    public class Popup : FrameworkElement
    {
        internal static List<Popup> Open = new();
        public UIElement Child;
        public double VerticalOffset;

        public bool IsOpen
        {
            get => Open.Contains(this);
            set { Open.Remove(this); if (value) Open.Add(this); }
        }
    }
}

namespace System.Windows.Data
{
    public class CollectionView : List<object>
    {
        internal CollectionViewSource Owner;

        public void Refresh()
        {
            Clear();
            foreach (object item in Owner.Source as IEnumerable ?? Array.Empty<object>())
            {
                var e = new FilterEventArgs { Item = item };
                Owner.filter?.Invoke(Owner, e);
                if (e.Accepted) Add(item);
            }
        }
    }

    public class CollectionViewSource
    {
        object source;
        internal FilterEventHandler filter;
        public CollectionViewSource() { View = new() { Owner = this }; }
        public CollectionView View { get; }
        public object Source { get => source; set { source = value; View.Refresh(); } }

        public event FilterEventHandler Filter
        {
            add { filter += value; View.Refresh(); }
            remove { filter -= value; View.Refresh(); }
        }
    }

    public class FilterEventArgs : EventArgs
    {
        public object Item;
        public bool Accepted = true;
    }

    public delegate void FilterEventHandler(object sender, FilterEventArgs e);
}

namespace System.Windows.Input
{
    public class KeyEventArgs : RoutedEventArgs { }

    public delegate void KeyEventHandler(object sender, KeyEventArgs e);
}

namespace System.Windows.Navigation
{
    public class NavigationService { public bool Navigate(Uri source) => Phone.Frame.Navigate(source); }
}
