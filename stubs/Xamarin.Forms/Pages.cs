// Stand-in for Xamarin.Forms (not served here): Application, Page family, navigation stacks (push/pop, modal), page lifecycle.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    /// <summary>
    /// Imitates the Xamarin.Forms page model: an Application that owns the main page and a modal
    /// stack, a NavigationPage stack, tabbed and master-detail pages, and the Appearing and
    /// Disappearing lifecycle that spreads from the app to the visible child pages. PageNavigation
    /// finds the nearest NavigationPage or Application among a page's parents and hands each push
    /// or pop to it. Every push and pop here finishes before its task is returned.
    /// </summary>
    public interface INavigation
    {
        IReadOnlyList<Page> ModalStack { get; }
        IReadOnlyList<Page> NavigationStack { get; }
        void InsertPageBefore(Page page, Page before);
        Task<Page> PopAsync();
        Task<Page> PopAsync(bool animated);
        Task<Page> PopModalAsync();
        Task<Page> PopModalAsync(bool animated);
        Task PopToRootAsync();
        Task PopToRootAsync(bool animated);
        Task PushAsync(Page page);
        Task PushAsync(Page page, bool animated);
        Task PushModalAsync(Page page);
        Task PushModalAsync(Page page, bool animated);
        void RemovePage(Page page);
    }

    public class Application : Element, IResourcesProvider
    {
        static Application current;
        readonly List<Page> modalStack = new List<Page>();
        ResourceDictionary resources;
        Page mainPage;
        bool started;

        public Application() { current = this; }

        public static Application Current { get => current; set => current = value; }
        /// <summary>
        /// A plain in-memory dictionary; in Xamarin.Forms, Application.Properties is loaded from
        /// app storage and can be saved back with SavePropertiesAsync.
        /// </summary>
        public IDictionary<string, object> Properties { get; } = new Dictionary<string, object>();
        public IReadOnlyList<Page> ModalStack => modalStack;
        public event EventHandler<ModalPushedEventArgs> ModalPushed;
        public event EventHandler<ModalPoppedEventArgs> ModalPopped;
        public event EventHandler<Page> PageAppearing;   // raised as a page of the app's shown tree starts appearing, before its OnAppearing

        public Page MainPage
        {
            get => mainPage;
            set
            {
                if (value == null) throw new ArgumentNullException(nameof(value));
                if (ReferenceEquals(mainPage, value)) return;
                OnPropertyChanging();
                var old = mainPage;
                foreach (var m in modalStack.ToList()) { m.SendDisappearing(); RemoveLogicalChild(m); }
                modalStack.Clear();
                old?.SendDisappearing();
                if (old != null) RemoveLogicalChild(old);
                mainPage = value;
                AddLogicalChild(value);
                OnPropertyChanged();
                if (started) value.SendAppearing();
            }
        }

        public bool IsResourcesCreated => resources != null;
        public ResourceDictionary Resources
        {
            get { if (resources == null) { resources = new ResourceDictionary(); resources.ValuesChanged += OnOwnResourcesChanged; } return resources; }
            set
            {
                if (resources != null) resources.ValuesChanged -= OnOwnResourcesChanged;
                resources = value;
                if (resources != null) resources.ValuesChanged += OnOwnResourcesChanged;
                OnResourcesChanged();
            }
        }
        void OnOwnResourcesChanged(object sender, EventArgs e) => OnResourcesChanged();

        Page TopPage => modalStack.Count > 0 ? modalStack[modalStack.Count - 1] : mainPage;

        internal Task PushModal(Page page)
        {
            var covered = TopPage;
            modalStack.Add(page);
            AddLogicalChild(page);
            ModalPushed?.Invoke(this, new ModalPushedEventArgs(page));
            if (covered != null && covered.HasAppeared) { covered.SendDisappearing(); page.SendAppearing(); }
            else if (started) page.SendAppearing();
            return Task.CompletedTask;
        }

        internal Task<Page> PopModal()
        {
            if (modalStack.Count == 0) throw new InvalidOperationException("PopModalAsync failed because modal stack is currently empty.");
            var page = modalStack[modalStack.Count - 1];
            modalStack.RemoveAt(modalStack.Count - 1);
            bool wasShown = page.HasAppeared;
            page.SendDisappearing();
            RemoveLogicalChild(page);
            ModalPopped?.Invoke(this, new ModalPoppedEventArgs(page));
            if (wasShown) TopPage?.SendAppearing();
            return Task.FromResult(page);
        }

        protected virtual void OnStart() { }
        protected virtual void OnSleep() { }
        protected virtual void OnResume() { }

        // Called by the phone host as the activity goes through its lifecycle.
        public void SendStart() { started = true; OnStart(); TopPage?.SendAppearing(); }
        public void SendSleep() { OnSleep(); }
        public void SendResume() { OnResume(); }

        // Android back key: the top page handles it first; returns false when the app should close.
        public bool SendBackButtonPressed() => TopPage?.SendBackButtonPressed() ?? false;

        internal void OnPageAppearing(Page page) => PageAppearing?.Invoke(this, page);
    }

    public class ModalPushedEventArgs : EventArgs { public ModalPushedEventArgs(Page modal) { Modal = modal; } public Page Modal { get; } }
    public class ModalPoppedEventArgs : EventArgs { public ModalPoppedEventArgs(Page modal) { Modal = modal; } public Page Modal { get; } }

    sealed class PageNavigation : INavigation
    {
        readonly Page owner;
        public PageNavigation(Page owner) { this.owner = owner; }

        NavigationPage Nav
        {
            get { for (Element e = owner; e != null && !(e is Application); e = e.Parent) if (e is NavigationPage np) return np; return null; }
        }
        Application App
        {
            get { for (Element e = owner; e != null; e = e.Parent) if (e is Application a) return a; return Application.Current; }
        }
        NavigationPage RequireNav => Nav ?? throw new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");

        public IReadOnlyList<Page> ModalStack => App?.ModalStack ?? new List<Page>();
        public IReadOnlyList<Page> NavigationStack => Nav?.Stack ?? (IReadOnlyList<Page>)new List<Page>();
        public void InsertPageBefore(Page page, Page before) => RequireNav.InsertPageBeforeCore(page, before);
        public Task<Page> PopAsync() => PopAsync(true);
        public Task<Page> PopAsync(bool animated) => RequireNav.PopAsync(animated);
        public Task<Page> PopModalAsync() => PopModalAsync(true);
        public Task<Page> PopModalAsync(bool animated) => (App ?? throw new InvalidOperationException("No application")).PopModal();
        public Task PopToRootAsync() => PopToRootAsync(true);
        public Task PopToRootAsync(bool animated) => RequireNav.PopToRootAsync(animated);
        public Task PushAsync(Page page) => PushAsync(page, true);
        public Task PushAsync(Page page, bool animated) => RequireNav.PushAsync(page, animated);
        public Task PushModalAsync(Page page) => PushModalAsync(page, true);
        /// <summary>
        /// The animated argument is ignored and the page is shown at once; Xamarin.Forms animates
        /// the modal transition when it is true.
        /// </summary>
        public Task PushModalAsync(Page page, bool animated)
        {
            if (page == null) throw new ArgumentNullException(nameof(page));
            return (App ?? throw new InvalidOperationException("No application")).PushModal(page);
        }
        public void RemovePage(Page page) => RequireNav.RemovePageCore(page);
    }

    public interface IPageController : IVisualElementController { void SendAppearing(); void SendDisappearing(); }

    public class Page : VisualElement, IPageController
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(Page), null);
        public static readonly BindableProperty IconImageSourceProperty = BindableProperty.Create(nameof(IconImageSource), typeof(ImageSource), typeof(Page), null);
        public static readonly BindableProperty BackgroundImageSourceProperty = BindableProperty.Create(nameof(BackgroundImageSource), typeof(ImageSource), typeof(Page), null);
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(Page), default(Thickness));
        public static readonly BindableProperty IsBusyProperty = BindableProperty.Create(nameof(IsBusy), typeof(bool), typeof(Page), false);

        readonly PageNavigation navigation;
        public Page() { navigation = new PageNavigation(this); }

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public ImageSource IconImageSource { get => (ImageSource)GetValue(IconImageSourceProperty); set => SetValue(IconImageSourceProperty, value); }
        public ImageSource BackgroundImageSource { get => (ImageSource)GetValue(BackgroundImageSourceProperty); set => SetValue(BackgroundImageSourceProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public bool IsBusy { get => (bool)GetValue(IsBusyProperty); set => SetValue(IsBusyProperty, value); }
        public override INavigation Navigation => navigation;
        public bool HasAppeared { get; private set; }

        public event EventHandler Appearing;
        public event EventHandler Disappearing;

        protected virtual void OnAppearing() { }
        protected virtual void OnDisappearing() { }
        protected virtual bool OnBackButtonPressed()
        {
            if (RealParent is Application app && app.ModalStack.Contains(this)) { app.PopModal(); return true; }
            return false;
        }

        internal virtual IEnumerable<Page> VisibleChildren => Enumerable.Empty<Page>();

        public void SendAppearing()
        {
            if (HasAppeared) return;
            HasAppeared = true;
            for (Element e = this; e != null; e = e.RealParent) if (e is Application app) app.OnPageAppearing(this);
            OnAppearing();
            Appearing?.Invoke(this, EventArgs.Empty);
            foreach (var child in VisibleChildren.ToList()) child.SendAppearing();
        }

        public void SendDisappearing()
        {
            if (!HasAppeared) return;
            foreach (var child in VisibleChildren.ToList()) child.SendDisappearing();
            HasAppeared = false;
            OnDisappearing();
            Disappearing?.Invoke(this, EventArgs.Empty);
        }

        public bool SendBackButtonPressed() => OnBackButtonPressed();
    }

    [ContentProperty(nameof(Content))]
    public class ContentPage : Page
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ContentPage), null,
            propertyChanged: (b, o, n) => { var p = (ContentPage)b; p.RemoveLogicalChild((Element)o); p.AddLogicalChild((Element)n); });
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
    }

    public class NavigationEventArgs : EventArgs { public NavigationEventArgs(Page page) { Page = page; } public Page Page { get; } }

    public class NavigationPage : Page
    {
        public static readonly BindableProperty HasNavigationBarProperty = BindableProperty.CreateAttached("HasNavigationBar", typeof(bool), typeof(NavigationPage), true);
        public static readonly BindableProperty TitleViewProperty = BindableProperty.CreateAttached("TitleView", typeof(View), typeof(NavigationPage), null);
        public static readonly BindableProperty BarBackgroundColorProperty = BindableProperty.Create(nameof(BarBackgroundColor), typeof(Color), typeof(NavigationPage), Color.Default);
        public static readonly BindableProperty BarTextColorProperty = BindableProperty.Create(nameof(BarTextColor), typeof(Color), typeof(NavigationPage), Color.Default);
        static readonly BindablePropertyKey CurrentPagePropertyKey = new BindablePropertyKey(BindableProperty.Create(nameof(CurrentPage), typeof(Page), typeof(NavigationPage), null));
        public static readonly BindableProperty CurrentPageProperty = CurrentPagePropertyKey.BindableProperty;

        readonly List<Page> stack = new List<Page>();

        public NavigationPage() { }
        public NavigationPage(Page root) { PushPage(root); }

        public static void SetHasNavigationBar(BindableObject page, bool value) => page.SetValue(HasNavigationBarProperty, value);
        public static View GetTitleView(BindableObject bindable) => (View)bindable.GetValue(TitleViewProperty);

        public Color BarBackgroundColor { get => (Color)GetValue(BarBackgroundColorProperty); set => SetValue(BarBackgroundColorProperty, value); }
        public Color BarTextColor { get => (Color)GetValue(BarTextColorProperty); set => SetValue(BarTextColorProperty, value); }
        public Page CurrentPage => (Page)GetValue(CurrentPageProperty);
        public Page RootPage => stack.FirstOrDefault();
        internal IReadOnlyList<Page> Stack => stack;
        internal override IEnumerable<Page> VisibleChildren => CurrentPage == null ? Enumerable.Empty<Page>() : new[] { CurrentPage };

        public event EventHandler<NavigationEventArgs> Pushed;
        public event EventHandler<NavigationEventArgs> Popped;
        public event EventHandler<NavigationEventArgs> PoppedToRoot;

        void UpdateCurrent() => SetValue(CurrentPagePropertyKey, stack.LastOrDefault());

        void PushPage(Page page)
        {
            if (page == null) throw new ArgumentNullException(nameof(page));
            // Only a page that is already in this stack is refused; Xamarin.Forms refuses any page
            // that already has a parent.
            if (stack.Contains(page)) throw new InvalidOperationException("Page must not already have a parent.");
            var old = CurrentPage;
            stack.Add(page);
            AddLogicalChild(page);
            UpdateCurrent();
            if (HasAppeared) { old?.SendDisappearing(); page.SendAppearing(); }
        }

        public Task PushAsync(Page page) => PushAsync(page, true);
        /// <summary>
        /// The animated argument is ignored and the returned task is already complete;
        /// Xamarin.Forms uses it to choose whether the push is animated, and its task finishes when
        /// the transition ends.
        /// </summary>
        public Task PushAsync(Page page, bool animated)
        {
            PushPage(page);
            Pushed?.Invoke(this, new NavigationEventArgs(page));
            return Task.CompletedTask;
        }

        public Task<Page> PopAsync() => PopAsync(true);
        public Task<Page> PopAsync(bool animated)
        {
            if (stack.Count <= 1) return Task.FromResult<Page>(null);
            var page = stack[stack.Count - 1];
            page.SendDisappearing();
            stack.RemoveAt(stack.Count - 1);
            RemoveLogicalChild(page);
            UpdateCurrent();
            if (HasAppeared) CurrentPage.SendAppearing();
            Popped?.Invoke(this, new NavigationEventArgs(page));
            return Task.FromResult(page);
        }

        public Task PopToRootAsync() => PopToRootAsync(true);
        public Task PopToRootAsync(bool animated)
        {
            if (stack.Count <= 1) return Task.CompletedTask;
            var top = CurrentPage;
            top.SendDisappearing();
            foreach (var p in stack.Skip(1).ToList()) { stack.Remove(p); RemoveLogicalChild(p); }
            UpdateCurrent();
            if (HasAppeared) CurrentPage.SendAppearing();
            PoppedToRoot?.Invoke(this, new NavigationEventArgs(RootPage));
            return Task.CompletedTask;
        }

        internal void InsertPageBeforeCore(Page page, Page before)
        {
            int i = stack.IndexOf(before);
            if (i < 0) throw new ArgumentException("before must be a child of the NavigationPage", nameof(before));
            if (stack.Contains(page)) throw new ArgumentException("Cannot insert page which is already in the navigation stack");
            stack.Insert(i, page);
            AddLogicalChild(page);
        }

        internal void RemovePageCore(Page page)
        {
            if (ReferenceEquals(page, CurrentPage)) { PopAsync(); return; }
            if (ReferenceEquals(page, RootPage) && stack.Count == 1) throw new InvalidOperationException("Cannot remove root page when it is also the currently displayed page.");
            if (!stack.Remove(page)) throw new ArgumentException("Page to remove must be contained on this Navigation Page");
            RemoveLogicalChild(page);
        }

        protected override bool OnBackButtonPressed()
        {
            if (CurrentPage != null && CurrentPage.SendBackButtonPressed()) return true;
            if (stack.Count > 1) { PopAsync(); return true; }
            return base.OnBackButtonPressed();
        }
    }

    [ContentProperty(nameof(Children))]
    public abstract class MultiPage<T> : Page where T : Page
    {
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(MultiPage<>), null, BindingMode.TwoWay);
        readonly ObservableCollection<T> children = new ObservableCollection<T>();
        T currentPage;

        protected MultiPage()
        {
            children.CollectionChanged += (s, e) =>
            {
                foreach (T p in e.OldItems ?? new T[0]) RemoveLogicalChild(p);
                foreach (T p in e.NewItems ?? new T[0]) AddLogicalChild(p);
                if (currentPage == null || !children.Contains(currentPage)) CurrentPage = children.FirstOrDefault();
            };
        }

        public IList<T> Children => children;
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public event EventHandler CurrentPageChanged;
        internal override IEnumerable<Page> VisibleChildren => currentPage == null ? Enumerable.Empty<Page>() : new Page[] { currentPage };

        public T CurrentPage
        {
            get => currentPage;
            set
            {
                if (ReferenceEquals(currentPage, value)) return;
                var old = currentPage;
                OnPropertyChanging();
                currentPage = value;
                SelectedItem = value;
                OnPropertyChanged();
                if (HasAppeared) { old?.SendDisappearing(); value?.SendAppearing(); }
                OnCurrentPageChanged();
                CurrentPageChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        protected virtual void OnCurrentPageChanged() { }

        protected override bool OnBackButtonPressed() => (CurrentPage?.SendBackButtonPressed() ?? false) || base.OnBackButtonPressed();
    }

    public class TabbedPage : MultiPage<Page>
    {
        public static readonly BindableProperty BarBackgroundColorProperty = BindableProperty.Create(nameof(BarBackgroundColor), typeof(Color), typeof(TabbedPage), Color.Default);
        public static readonly BindableProperty BarBackgroundProperty = BindableProperty.Create(nameof(BarBackground), typeof(Brush), typeof(TabbedPage), null);
        public static readonly BindableProperty BarTextColorProperty = BindableProperty.Create(nameof(BarTextColor), typeof(Color), typeof(TabbedPage), Color.Default);
        public static readonly BindableProperty SelectedTabColorProperty = BindableProperty.Create(nameof(SelectedTabColor), typeof(Color), typeof(TabbedPage), Color.Default);
        public static readonly BindableProperty UnselectedTabColorProperty = BindableProperty.Create(nameof(UnselectedTabColor), typeof(Color), typeof(TabbedPage), Color.Default);
        public Color BarBackgroundColor { get => (Color)GetValue(BarBackgroundColorProperty); set => SetValue(BarBackgroundColorProperty, value); }
        public Brush BarBackground { get => (Brush)GetValue(BarBackgroundProperty); set => SetValue(BarBackgroundProperty, value); }
        public Color BarTextColor { get => (Color)GetValue(BarTextColorProperty); set => SetValue(BarTextColorProperty, value); }
        public Color SelectedTabColor { get => (Color)GetValue(SelectedTabColorProperty); set => SetValue(SelectedTabColorProperty, value); }
        public Color UnselectedTabColor { get => (Color)GetValue(UnselectedTabColorProperty); set => SetValue(UnselectedTabColorProperty, value); }
    }

    public enum MasterBehavior { Default, Popover, Split, SplitOnLandscape, SplitOnPortrait }

    public class MasterDetailPage : Page
    {
        public static readonly BindableProperty IsGestureEnabledProperty = BindableProperty.Create(nameof(IsGestureEnabled), typeof(bool), typeof(MasterDetailPage), true);
        public static readonly BindableProperty IsPresentedProperty = BindableProperty.Create(nameof(IsPresented), typeof(bool), typeof(MasterDetailPage), false,
            propertyChanged: (b, o, n) => ((MasterDetailPage)b).IsPresentedChanged?.Invoke(b, EventArgs.Empty));
        public static readonly BindableProperty MasterBehaviorProperty = BindableProperty.Create(nameof(MasterBehavior), typeof(MasterBehavior), typeof(MasterDetailPage), MasterBehavior.Default);
        Page master, detail;

        public bool IsGestureEnabled { get => (bool)GetValue(IsGestureEnabledProperty); set => SetValue(IsGestureEnabledProperty, value); }
        public bool IsPresented { get => (bool)GetValue(IsPresentedProperty); set => SetValue(IsPresentedProperty, value); }
        public MasterBehavior MasterBehavior { get => (MasterBehavior)GetValue(MasterBehaviorProperty); set => SetValue(MasterBehaviorProperty, value); }
        public event EventHandler IsPresentedChanged;
        internal override IEnumerable<Page> VisibleChildren => new[] { master, detail }.Where(p => p != null);

        public Page Master { get => master; set => SwapChild(ref master, value, true); }
        public Page Detail { get => detail; set => SwapChild(ref detail, value, false); }

        void SwapChild(ref Page field, Page value, bool isMaster, [System.Runtime.CompilerServices.CallerMemberName] string name = null)
        {
            if (isMaster && value != null && value.Title == null) throw new InvalidOperationException("Title property must be set on Master page");
            if (ReferenceEquals(field, value)) return;
            OnPropertyChanging(name);
            var old = field;
            if (old != null) { old.SendDisappearing(); RemoveLogicalChild(old); }
            field = value;
            AddLogicalChild(value);
            OnPropertyChanged(name);
            if (HasAppeared) value?.SendAppearing();
        }

        protected override bool OnBackButtonPressed()
        {
            if (IsPresented && MasterBehavior != MasterBehavior.Split) { IsPresented = false; return true; }
            return (Detail?.SendBackButtonPressed() ?? false) || base.OnBackButtonPressed();
        }
    }
}
