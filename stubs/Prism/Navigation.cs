// Stand-in for Prism (not served here): PageNavigationService (Prism.Navigation), page helpers (Prism.Common),
// the page-bound navigation service (Prism.Navigation.Xaml) and RegisterForNavigation/RegisterDialog (Prism.Ioc).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Prism.AppModel;
using Prism.Common;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services.Dialogs;
using Xamarin.Forms;

namespace Prism.Common
{
    public interface IPageAware
    {
        Page Page { get; set; }
    }

    public static class PageUtilities
    {
        private static readonly ConditionalWeakTable<Page, object> _configured = new ConditionalWeakTable<Page, object>();

        // The page the user sees: top modal page, then down through MasterDetail.Detail, NavigationPage.CurrentPage, TabbedPage.CurrentPage.
        public static Page GetCurrentPage(Page mainPage)
        {
            var modal = mainPage?.Navigation.ModalStack.LastOrDefault();
            return GetDisplayedPage(modal ?? mainPage);
        }

        public static Page GetDisplayedPage(Page page)
        {
            while (true)
            {
                var next = page is MasterDetailPage md ? md.Detail : page is NavigationPage np ? np.CurrentPage : page is TabbedPage tp ? tp.CurrentPage : null;
                if (next == null) return page;
                page = next;
            }
        }

        public static void InvokeViewAndViewModelAction<T>(object view, Action<T> action) where T : class
        {
            if (view is T viewAsT) action(viewAsT);
            if (view is BindableObject bindable && bindable.BindingContext is T viewModelAsT && !ReferenceEquals(viewModelAsT, view)) action(viewModelAsT);
        }

        internal static IEnumerable<Page> GetChildPages(Page page)
        {
            switch (page)
            {
                case NavigationPage np: return np.Navigation.NavigationStack.Reverse().ToList();
                case TabbedPage tp: return tp.Children.Reverse().ToList();
                case MasterDetailPage md: return new[] { md.Detail, md.Master }.Where(p => p != null).ToList();
                default: return Enumerable.Empty<Page>();
            }
        }

        // Auto-wires the view model and hooks the Prism page behaviours, for the page and the children of a TabbedPage.
        public static void ConfigurePage(Page page)
        {
            if (_configured.TryGetValue(page, out _)) return;
            _configured.Add(page, null);
            if (ViewModelLocator.GetAutowireViewModel(page) == null) ViewModelLocator.SetAutowireViewModel(page, true);
            page.Appearing += (s, e) => InvokeViewAndViewModelAction<IPageLifecycleAware>(page, v => v.OnAppearing());
            page.Disappearing += (s, e) => InvokeViewAndViewModelAction<IPageLifecycleAware>(page, v => v.OnDisappearing());
            if (page is TabbedPage tabbedPage)
            {
                foreach (var child in tabbedPage.Children) ConfigurePage(child);
                var active = (Page)null;
                Action<Page> activate = current =>
                {
                    if (ReferenceEquals(active, current)) return;
                    if (active != null) InvokeViewAndViewModelAction<IActiveAware>(active, a => a.IsActive = false);
                    active = current;
                    if (active != null) InvokeViewAndViewModelAction<IActiveAware>(active, a => a.IsActive = true);
                };
                tabbedPage.Appearing += (s, e) => activate(tabbedPage.CurrentPage);
                tabbedPage.Disappearing += (s, e) => activate(null);
                tabbedPage.CurrentPageChanged += (s, e) => { if (active != null) activate(tabbedPage.CurrentPage); };
            }
        }

        public static void OnInitialized(Page page, INavigationParameters parameters)
        {
            InvokeViewAndViewModelAction<IInitialize>(page, v => v.Initialize(parameters));
            if (page is TabbedPage tabbedPage)
                foreach (var child in tabbedPage.Children) InvokeViewAndViewModelAction<IInitialize>(child, v => v.Initialize(parameters));
        }

        public static void OnNavigatedFrom(Page page, INavigationParameters parameters)
        {
            if (page == null) return;
            InvokeViewAndViewModelAction<INavigatedAware>(page, v => v.OnNavigatedFrom(parameters));
            if (page is TabbedPage tabbedPage && tabbedPage.CurrentPage != null) OnNavigatedFrom(tabbedPage.CurrentPage, parameters);
        }

        public static void OnNavigatedTo(Page page, INavigationParameters parameters)
        {
            if (page == null) return;
            InvokeViewAndViewModelAction<INavigatedAware>(page, v => v.OnNavigatedTo(parameters));
            if (page is TabbedPage tabbedPage && tabbedPage.CurrentPage != null) OnNavigatedTo(tabbedPage.CurrentPage, parameters);
        }

        public static void DestroyPage(Page page)
        {
            if (page == null) return;
            foreach (var child in GetChildPages(page)) DestroyPage(child);
            InvokeViewAndViewModelAction<IDestructible>(page, v => v.Destroy());
            page.BindingContext = null;
        }

        internal static NavigationPage GetNavigationPageParent(Page page)
        {
            for (Element element = page?.Parent; element != null; element = element.Parent)
            {
                if (element is NavigationPage np) return np;
                if (!(element is TabbedPage) && !(element is MasterDetailPage)) return null;
            }
            return null;
        }

        internal static Page GetRootPage(Page page)
        {
            Element element = page;
            while (element.Parent is Page parent) element = parent;
            return (Page)element;
        }
    }

    public static class UriParsingHelper
    {
        public static bool IsAbsolute(string uri) => uri.StartsWith("/");

        public static Queue<string> GetUriSegments(string uri)
            => new Queue<string>(uri.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries));

        public static string GetSegmentName(string segment) => segment.Split('?')[0];

        public static INavigationParameters GetSegmentParameters(string segment, INavigationParameters parameters)
        {
            var index = segment.IndexOf('?');
            var segmentParameters = new NavigationParameters(index < 0 ? null : segment.Substring(index + 1));
            if (parameters != null)
                foreach (var parameter in parameters) segmentParameters.Add(parameter.Key, parameter.Value);
            return segmentParameters;
        }
    }
}

namespace Prism.Navigation
{
    public static class PageNavigationRegistry
    {
        private static readonly Dictionary<string, Type> _pages = new Dictionary<string, Type>();

        public static void Register(string name, Type pageType)
        {
            lock (_pages) _pages[name] = pageType;
        }

        public static Type GetPageType(string name)
        {
            lock (_pages) return _pages.TryGetValue(name, out var type) ? type : null;
        }
    }

    public class PageNavigationService : INavigationService, IPageAware
    {
        private readonly IContainerProvider _container;

        public PageNavigationService(IContainerProvider container)
        {
            _container = container;
        }

        public Page Page { get; set; }

        private Page GetCurrentPage() => Page ?? PageUtilities.GetCurrentPage(Application.Current.MainPage);

        public Task<INavigationResult> NavigateAsync(Uri uri, INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true)
            => NavigateAsync(uri.IsAbsoluteUri ? uri.PathAndQuery : uri.OriginalString, parameters, useModalNavigation, animated);

        public async Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true)
        {
            try
            {
                var segments = UriParsingHelper.GetUriSegments(name);
                if (UriParsingHelper.IsAbsolute(name)) await ProcessNavigationForAbsoluteUri(segments, parameters, useModalNavigation, animated);
                else await ProcessNavigation(GetCurrentPage(), segments, parameters, useModalNavigation, animated);
                return new NavigationResult { Success = true };
            }
            catch (Exception ex)
            {
                Debug.WriteLine($"Prism navigation to '{name}' failed: {ex}");
                return new NavigationResult { Success = false, Exception = ex };
            }
        }

        /// <summary>
        /// Unlike Prism, no IConfirmNavigation or IConfirmNavigationAsync check can stop this pop,
        /// and no navigation mode entry is added to the parameters passed to the pages.
        /// </summary>
        public async Task<INavigationResult> GoBackAsync(INavigationParameters parameters = null)
        {
            try
            {
                var page = GetCurrentPage();
                var segmentParameters = UriParsingHelper.GetSegmentParameters(string.Empty, parameters);
                var navigationPage = page as NavigationPage ?? PageUtilities.GetNavigationPageParent(page);
                var modalStack = Application.Current.MainPage.Navigation.ModalStack;
                Page popped, target;
                if (navigationPage != null && navigationPage.Navigation.NavigationStack.Count > 1)
                {
                    var stack = navigationPage.Navigation.NavigationStack;
                    target = stack[stack.Count - 2];
                    popped = await navigationPage.PopAsync(true);
                }
                else if (modalStack.Count > 0 && modalStack.Contains(PageUtilities.GetRootPage(page)))
                {
                    target = PageUtilities.GetDisplayedPage(modalStack.Count > 1 ? modalStack[modalStack.Count - 2] : Application.Current.MainPage);
                    popped = await Application.Current.MainPage.Navigation.PopModalAsync(true);
                }
                else
                    throw new InvalidOperationException("There is no page to go back to.");
                PageUtilities.OnNavigatedFrom(PageUtilities.GetDisplayedPage(popped), segmentParameters);
                PageUtilities.OnNavigatedTo(target, segmentParameters);
                PageUtilities.DestroyPage(popped);
                return new NavigationResult { Success = true };
            }
            catch (Exception ex)
            {
                return new NavigationResult { Success = false, Exception = ex };
            }
        }

        /// <summary>
        /// As in GoBackAsync, this stub skips Prism's confirm-navigation check and adds no
        /// navigation mode entry to the parameters.
        /// </summary>
        public async Task<INavigationResult> GoBackToRootAsync(INavigationParameters parameters = null)
        {
            try
            {
                var page = GetCurrentPage();
                var navigationPage = page as NavigationPage ?? PageUtilities.GetNavigationPageParent(page)
                    ?? throw new InvalidOperationException("GoBackToRootAsync needs a page inside a NavigationPage.");
                var segmentParameters = UriParsingHelper.GetSegmentParameters(string.Empty, parameters);
                var pagesToDestroy = navigationPage.Navigation.NavigationStack.Reverse().ToList();
                var root = pagesToDestroy.Last();
                pagesToDestroy.Remove(root);
                await navigationPage.PopToRootAsync(true);
                foreach (var destroyPage in pagesToDestroy)
                {
                    PageUtilities.OnNavigatedFrom(destroyPage, segmentParameters);
                    PageUtilities.DestroyPage(destroyPage);
                }
                PageUtilities.OnNavigatedTo(root, segmentParameters);
                return new NavigationResult { Success = true };
            }
            catch (Exception ex)
            {
                return new NavigationResult { Success = false, Exception = ex };
            }
        }

        private async Task ProcessNavigation(Page currentPage, Queue<string> segments, INavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            if (segments.Count == 0) return;
            var nextSegment = segments.Dequeue();
            switch (currentPage)
            {
                case MasterDetailPage masterDetailPage:
                    await ProcessNavigationForMasterDetailPage(masterDetailPage, nextSegment, segments, parameters, useModalNavigation, animated);
                    break;
                case NavigationPage navigationPage:
                    await ProcessNavigationForNavigationPage(navigationPage, nextSegment, segments, parameters, useModalNavigation, animated);
                    break;
                case TabbedPage tabbedPage:
                    await ProcessNavigationForTabbedPage(tabbedPage, nextSegment, segments, parameters, useModalNavigation, animated);
                    break;
                default:
                    await ProcessNavigationForContentPage(currentPage, nextSegment, segments, parameters, useModalNavigation, animated);
                    break;
            }
        }

        private async Task ProcessNavigationForAbsoluteUri(Queue<string> segments, INavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            var nextSegment = segments.Dequeue();
            var nextPage = CreatePageFromSegment(nextSegment);
            await ProcessNavigation(nextPage, segments, parameters, useModalNavigation, animated);
            var application = Application.Current;
            var oldMainPage = application.MainPage;
            var oldModalPages = oldMainPage?.Navigation.ModalStack.ToList() ?? new List<Page>();
            await DoNavigateAction(GetCurrentPage(), nextSegment, nextPage, parameters, () =>
            {
                application.MainPage = nextPage;
                foreach (var modal in oldModalPages) PageUtilities.DestroyPage(modal);
                PageUtilities.DestroyPage(oldMainPage);
                return Task.CompletedTask;
            });
        }

        private async Task ProcessNavigationForContentPage(Page currentPage, string nextSegment, Queue<string> segments, INavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            var nextPage = CreatePageFromSegment(nextSegment);
            await ProcessNavigation(nextPage, segments, parameters, useModalNavigation, animated);
            var navigationPage = PageUtilities.GetNavigationPageParent(currentPage);
            var useModal = useModalNavigation ?? (navigationPage == null || nextPage is NavigationPage);
            await DoNavigateAction(currentPage, nextSegment, nextPage, parameters, () => DoPush(navigationPage, nextPage, useModal, animated));
        }

        private async Task ProcessNavigationForNavigationPage(NavigationPage currentPage, string nextSegment, Queue<string> segments, INavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            var nextPage = CreatePageFromSegment(nextSegment);
            await ProcessNavigation(nextPage, segments, parameters, useModalNavigation, animated);
            var isRoot = currentPage.Navigation.NavigationStack.Count == 0;
            // A new page is always created and pushed on top here; Prism can instead reuse the top
            // page or clear the existing stack of a NavigationPage it navigates into, as set by
            // ClearNavigationStackOnNavigation.
            await DoNavigateAction(isRoot ? null : currentPage.CurrentPage, nextSegment, nextPage, parameters,
                () => DoPush(currentPage, nextPage, !isRoot && useModalNavigation == true, animated && !isRoot));
        }

        private async Task ProcessNavigationForTabbedPage(TabbedPage currentPage, string nextSegment, Queue<string> segments, INavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            var nextSegmentType = PageNavigationRegistry.GetPageType(UriParsingHelper.GetSegmentName(nextSegment));
            var child = currentPage.Children.FirstOrDefault(c => c.GetType() == nextSegmentType);
            if (child != null)
            {
                await ProcessNavigation(child, segments, parameters, useModalNavigation, animated);
                await DoNavigateAction(currentPage.CurrentPage, nextSegment, child, parameters, () => { currentPage.CurrentPage = child; return Task.CompletedTask; });
                return;
            }
            await ProcessNavigationForContentPage(currentPage, nextSegment, segments, parameters, useModalNavigation, animated);
        }

        private async Task ProcessNavigationForMasterDetailPage(MasterDetailPage currentPage, string nextSegment, Queue<string> segments, INavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            var detail = currentPage.Detail;
            if (detail != null && useModalNavigation == true)
            {
                await ProcessNavigationForContentPage(currentPage, nextSegment, segments, parameters, useModalNavigation, animated);
                return;
            }
            if (detail != null && detail.GetType() == PageNavigationRegistry.GetPageType(UriParsingHelper.GetSegmentName(nextSegment)))
            {
                await ProcessNavigation(detail, segments, parameters, useModalNavigation, animated);
                // Here and in the new-detail branch below, the master pane is always closed; Prism
                // takes IsPresented from IMasterDetailPageOptions.IsPresentedAfterNavigation when
                // the page or its view model implements it.
                await DoNavigateAction(null, nextSegment, detail, parameters, () => { currentPage.IsPresented = false; return Task.CompletedTask; });
                return;
            }
            var newDetail = CreatePageFromSegment(nextSegment);
            await ProcessNavigation(newDetail, segments, parameters, useModalNavigation, animated);
            await DoNavigateAction(detail == null ? null : PageUtilities.GetDisplayedPage(detail), nextSegment, newDetail, parameters, () =>
            {
                currentPage.IsPresented = false;
                currentPage.Detail = newDetail;
                PageUtilities.DestroyPage(detail);
                return Task.CompletedTask;
            });
        }

        /// <summary>
        /// Prism first asks the page being left through IConfirmNavigation or
        /// IConfirmNavigationAsync and fails the navigation if refused, and awaits
        /// IInitializeAsync; this stub does neither and only calls IInitialize before running the
        /// action.
        /// </summary>
        private static async Task DoNavigateAction(Page fromPage, string toSegment, Page toPage, INavigationParameters parameters, Func<Task> navigationAction)
        {
            var segmentParameters = UriParsingHelper.GetSegmentParameters(toSegment, parameters);
            PageUtilities.OnInitialized(toPage, segmentParameters);
            await navigationAction();
            PageUtilities.OnNavigatedFrom(fromPage, segmentParameters);
            PageUtilities.OnNavigatedTo(toPage, segmentParameters);
        }

        private static Task DoPush(NavigationPage navigationPage, Page page, bool useModal, bool animated)
        {
            if (useModal || navigationPage == null) return Application.Current.MainPage.Navigation.PushModalAsync(page, animated);
            return navigationPage.PushAsync(page, animated);
        }

        private Page CreatePageFromSegment(string segment)
        {
            var name = UriParsingHelper.GetSegmentName(segment);
            if (!((IContainerRegistry)_container).IsRegistered(typeof(object), name))
                throw new InvalidOperationException($"No Page has been registered with the name '{name}'.");
            var page = (Page)_container.Resolve(typeof(object), name);
            Xaml.Navigation.SetNavigationService(page, CreateNavigationService(_container, page));
            PageUtilities.ConfigurePage(page);
            return page;
        }

        internal static INavigationService CreateNavigationService(IContainerProvider container, Page page)
        {
            var navigationService = container.Resolve<INavigationService>();
            if (navigationService is IPageAware pageAware) pageAware.Page = page;
            return navigationService;
        }
    }
}

namespace Prism.Navigation.Xaml
{
    // Each page owns a navigation service bound to it; its view model receives that one.
    public static class Navigation
    {
        public static readonly BindableProperty NavigationServiceProperty =
            BindableProperty.CreateAttached("NavigationService", typeof(INavigationService), typeof(Navigation), null);

        public static INavigationService GetNavigationService(Page page)
        {
            var navigationService = (INavigationService)page.GetValue(NavigationServiceProperty);
            if (navigationService == null && Application.Current is PrismApplicationBase application)
                SetNavigationService(page, navigationService = PageNavigationService.CreateNavigationService(application.Container, page));
            return navigationService;
        }

        public static void SetNavigationService(Page page, INavigationService value) => page.SetValue(NavigationServiceProperty, value);
    }
}

namespace Prism.Ioc
{
    public static partial class IContainerRegistryExtensions
    {
        public static void RegisterForNavigation<TView>(this IContainerRegistry containerRegistry, string name = null) where TView : Page
            => containerRegistry.RegisterForNavigation(typeof(TView), name ?? typeof(TView).Name);

        public static void RegisterForNavigation<TView, TViewModel>(this IContainerRegistry containerRegistry, string name = null) where TView : Page
        {
            ViewModelLocationProvider.Register<TView, TViewModel>();
            containerRegistry.RegisterForNavigation(typeof(TView), name ?? typeof(TView).Name);
        }

        public static void RegisterForNavigation(this IContainerRegistry containerRegistry, Type viewType, string name)
        {
            containerRegistry.Register(typeof(object), viewType, name);
            PageNavigationRegistry.Register(name, viewType);
        }

        public static void RegisterDialog<TView, TViewModel>(this IContainerRegistry containerRegistry, string name = null) where TView : View where TViewModel : IDialogAware
        {
            ViewModelLocationProvider.Register<TView, TViewModel>();
            containerRegistry.Register(typeof(object), typeof(TView), name ?? typeof(TView).Name);
        }
    }
}
