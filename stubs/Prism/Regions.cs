// Stand-in for Prism's region navigation (Prism.Regions): a view registered under a name, put into a named ContentControl with its view model.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Prism.Regions
{
    /// <summary>
    /// The query part of a navigation target ("ErrorView?type=offline"), read by key.
    /// </summary>
    public class NavigationParameters
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        /// <summary>
        /// Reads "k=v&amp;k2=v2" (a leading "?" is allowed); keys and values are URL-unescaped.
        /// </summary>
        public NavigationParameters(string query)
        {
            foreach (var pair in (query ?? "").TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string key = Uri.UnescapeDataString(eq < 0 ? pair : pair.Substring(0, eq));
                string value = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1));
                values[key] = value;
            }
        }

        /// <summary>
        /// The value under key, or null when there is none.
        /// </summary>
        public object this[string key]
        {
            get { return values.TryGetValue(key, out object value) ? value : null; }
        }
    }

    /// <summary>
    /// The back history of one region.
    /// </summary>
    public interface IRegionNavigationJournal
    {
        bool CanGoBack { get; }

        /// <summary>
        /// Navigates the region back to the target shown before the current one.
        /// </summary>
        void GoBack();
    }

    public interface IRegionNavigationService
    {
        IRegionNavigationJournal Journal { get; }
    }

    public class NavigationContext
    {
        public NavigationContext(IRegionNavigationService navigationService, NavigationParameters parameters)
        {
            NavigationService = navigationService;
            Parameters = parameters ?? new NavigationParameters(null);
        }

        public IRegionNavigationService NavigationService { get; }
        public NavigationParameters Parameters { get; }
    }

    /// <summary>
    /// Implemented by a navigation view's view model (its DataContext).
    /// </summary>
    public interface INavigationAware
    {
        /// <summary>
        /// Called after the view has been put into the region.
        /// </summary>
        void OnNavigatedTo(NavigationContext navigationContext);

        /// <summary>
        /// Asked when the region navigates to this view's name again: true reuses the existing
        /// view, false makes a new one.
        /// </summary>
        bool IsNavigationTarget(NavigationContext navigationContext);

        /// <summary>
        /// Called on the view being replaced, with the context of the new navigation.
        /// </summary>
        void OnNavigatedFrom(NavigationContext navigationContext);
    }

    public interface IRegionManager
    {
        /// <summary>
        /// Puts the view registered under target's name ("Name", "/Name" or "Name?k=v&amp;k2=v2")
        /// into the region named regionName.
        /// </summary>
        void RequestNavigate(string regionName, string target);
    }

    /// <summary>
    /// A region is a ContentControl named with the attached property RegionName, e.g. in XAML
    /// xmlns:prism="clr-namespace:Prism.Regions;assembly=Prism" and
    /// &lt;ContentControl prism:RegionManager.RegionName="LauncherContentRegion" /&gt;.
    /// </summary>
    public class RegionManager : IRegionManager
    {
        public static readonly DependencyProperty RegionNameProperty = DependencyProperty.RegisterAttached(
            "RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(null, OnRegionNameChanged));

        public static string GetRegionName(DependencyObject element)
        {
            return (string)element.GetValue(RegionNameProperty);
        }

        public static void SetRegionName(DependencyObject element, string value)
        {
            element.SetValue(RegionNameProperty, value);
        }

        /// <summary>
        /// Named regions of all windows. A name set again on another control moves the region there.
        /// </summary>
        private static readonly Dictionary<string, Region> regions = new Dictionary<string, Region>();

        private static void OnRegionNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is ContentControl host))
            {
                throw new InvalidOperationException("RegionManager.RegionName can only be set on a ContentControl.");
            }
            lock (regions)
            {
                if (e.OldValue is string oldName)
                {
                    regions.Remove(oldName);
                }
                if (e.NewValue is string newName)
                {
                    regions[newName] = new Region(host);
                }
            }
        }

        private readonly Func<Type, object> create;
        private readonly Dictionary<string, (Type view, Type viewModel)> views = new Dictionary<string, (Type view, Type viewModel)>();

        /// <summary>
        /// create makes the views and view models (for example a container's Resolve).
        /// </summary>
        public RegionManager(Func<Type, object> create)
        {
            this.create = create ?? throw new ArgumentNullException(nameof(create));
        }

        public void RegisterForNavigation<TView, TViewModel>(string name)
            where TView : FrameworkElement
        {
            views[name] = (typeof(TView), typeof(TViewModel));
        }

        public void RequestNavigate(string regionName, string target)
        {
            Region region;
            lock (regions)
            {
                if (!regions.TryGetValue(regionName, out region))
                {
                    throw new InvalidOperationException($"No region is named '{regionName}'.");
                }
            }
            region.Navigate(this, target, true);
        }

        /// <summary>
        /// Makes the view and view model registered under name, with the view model as DataContext.
        /// </summary>
        private FrameworkElement CreateView(string name)
        {
            if (!views.TryGetValue(name, out var registration))
            {
                throw new InvalidOperationException($"No view is registered for navigation under the name '{name}'.");
            }
            var view = (FrameworkElement)create(registration.view);
            view.DataContext = create(registration.viewModel);
            return view;
        }

        /// <summary>
        /// One named ContentControl, the views it has shown (by name) and its back history.
        /// </summary>
        private sealed class Region : IRegionNavigationService, IRegionNavigationJournal
        {
            private readonly ContentControl host;
            private readonly Dictionary<string, FrameworkElement> shown = new Dictionary<string, FrameworkElement>();
            private readonly Stack<(RegionManager manager, string target)> back = new Stack<(RegionManager manager, string target)>();
            private (RegionManager manager, string target)? current;

            public Region(ContentControl host)
            {
                this.host = host;
            }

            public IRegionNavigationJournal Journal => this;

            public bool CanGoBack => back.Count > 0;

            public void GoBack()
            {
                if (back.Count > 0)
                {
                    var entry = back.Pop();
                    Navigate(entry.manager, entry.target, false);
                }
            }

            /// <summary>
            /// Reuses the view last shown under the name unless its view model declines through
            /// IsNavigationTarget; tells the outgoing view model, then the incoming one.
            /// </summary>
            public void Navigate(RegionManager manager, string target, bool record)
            {
                string path = target.TrimStart('/');
                int q = path.IndexOf('?');
                string name = q < 0 ? path : path.Substring(0, q);
                var context = new NavigationContext(this, new NavigationParameters(q < 0 ? "" : path.Substring(q + 1)));

                if (!shown.TryGetValue(name, out FrameworkElement view)
                    || (view.DataContext is INavigationAware aware && !aware.IsNavigationTarget(context)))
                {
                    view = manager.CreateView(name);
                    shown[name] = view;
                }

                ((host.Content as FrameworkElement)?.DataContext as INavigationAware)?.OnNavigatedFrom(context);
                if (record && current != null)
                {
                    back.Push(current.Value);
                }
                current = (manager, target);
                host.Content = view;
                (view.DataContext as INavigationAware)?.OnNavigatedTo(context);
            }
        }
    }
}
