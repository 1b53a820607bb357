// Stand-in for Xamarin.Forms (not served here): Device, DependencyService, MessagingCenter, Command, AutomationProperties, renderer/effect export attributes.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public enum TargetIdiom { Unsupported, Phone, Tablet, Desktop, TV, Watch }

    public static class Device
    {
        public const string iOS = "iOS";
        public const string Android = "Android";
        public static string RuntimePlatform { get; set; } = Android;
        public static TargetIdiom Idiom { get; set; } = TargetIdiom.Phone;
        public static IReadOnlyList<string> Flags { get; private set; } = new List<string>();
        public static void SetFlags(IReadOnlyList<string> flags) => Flags = flags;

        // The UI thread is the one the host names with SetMainThread; until then every call runs inline.
        static Thread mainThread;
        static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        public static bool IsInvokeRequired => mainThread != null && Thread.CurrentThread != mainThread;
        // Each app run gets its own scope, which flows into all the work it starts; work of an earlier run (a process that has ended) is dropped.
        static readonly AsyncLocal<object> runScope = new AsyncLocal<object>();
        static object currentRun;

        public static void SetMainThread(Thread thread)
        {
            mainThread = thread;
            currentRun = runScope.Value = new object();
            while (queue.TryTake(out _)) { }
        }

        // Runs the action inline on the UI thread; from other threads it is queued and run by the host's message loop (RunPending / RunLoop).
        public static void BeginInvokeOnMainThread(Action action)
        {
            if (runScope.Value != null && runScope.Value != currentRun) return;
            // On the UI thread, this stub runs the action at once, whereas Xamarin.Forms on
            // Android always posts it to the main looper, so it runs only after the caller
            // returns.
            if (!IsInvokeRequired) action();
            else queue.Add(action);
        }

        // Queues the action for the UI thread's next turn (inline while there is no UI thread), as layout work is.
        internal static void Post(Action action)
        {
            if (mainThread == null) action();
            else queue.Add(action);
        }

        public static int RunPending()
        {
            int n = 0;
            while (queue.TryTake(out var a)) { a(); n++; }
            return n;
        }

        public static bool RunOne(TimeSpan timeout)
        {
            if (!queue.TryTake(out var a, timeout)) return false;
            a();
            return true;
        }

        public static double GetNamedSize(NamedSize size, Type targetElementType) => GetNamedSize(size, targetElementType, false);
        public static double GetNamedSize(NamedSize size, Element targetElement) => GetNamedSize(size, targetElement?.GetType());
        public static double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Default: return typeof(Button).IsAssignableFrom(targetElementType) ? 14 : typeof(Label).IsAssignableFrom(targetElementType) ? 14 : 18;
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 14;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Title: return 24;
                default: throw new ArgumentOutOfRangeException(nameof(size));
            }
        }
    }

    public enum DependencyFetchTarget { GlobalInstance, NewInstance }

    public static class DependencyService
    {
        static readonly Dictionary<Type, Type> types = new Dictionary<Type, Type>();
        static readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();
        static readonly object gate = new object();

        public static void Register<T>() where T : class => Register<T, T>();
        public static void Register<T, TImpl>() where T : class where TImpl : class, T
        {
            lock (gate) { types[typeof(T)] = typeof(TImpl); instances.Remove(typeof(T)); }
        }
        public static void RegisterSingleton<T>(T instance) where T : class
        {
            lock (gate) { types[typeof(T)] = instance.GetType(); instances[typeof(T)] = instance; }
        }

        public static T Get<T>(DependencyFetchTarget fetchTarget = DependencyFetchTarget.GlobalInstance) where T : class
        {
            lock (gate)
            {
                if (!types.TryGetValue(typeof(T), out var impl))
                {
                    impl = FindAttributed(typeof(T));
                    if (impl == null) return null;
                    types[typeof(T)] = impl;
                }
                if (fetchTarget == DependencyFetchTarget.NewInstance) return (T)Activator.CreateInstance(impl);
                if (!instances.TryGetValue(typeof(T), out var o)) instances[typeof(T)] = o = Activator.CreateInstance(impl);
                return (T)o;
            }
        }

        // [assembly: Dependency(typeof(Impl))] in any loaded assembly.
        static Type FindAttributed(Type service)
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                IEnumerable<DependencyAttribute> attrs;
                try { attrs = asm.GetCustomAttributes<DependencyAttribute>(); } catch { continue; }
                foreach (var a in attrs) if (service.IsAssignableFrom(a.Implementor)) return a.Implementor;
            }
            return null;
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class DependencyAttribute : Attribute
    {
        public DependencyAttribute(Type implementorType) { Implementor = implementorType; }
        public Type Implementor { get; }
    }

    public class Command : ICommand
    {
        readonly Action<object> execute;
        readonly Func<object, bool> canExecute;
        public Command(Action<object> execute) { this.execute = execute ?? throw new ArgumentNullException(nameof(execute)); }
        public Command(Action execute) : this(o => execute()) { if (execute == null) throw new ArgumentNullException(nameof(execute)); }
        public Command(Action<object> execute, Func<object, bool> canExecute) : this(execute) { this.canExecute = canExecute ?? throw new ArgumentNullException(nameof(canExecute)); }
        public Command(Action execute, Func<bool> canExecute) : this(o => execute(), o => canExecute()) { if (execute == null || canExecute == null) throw new ArgumentNullException(); }
        /// <summary>
        /// Nothing in this stub raises this event, whereas Xamarin.Forms' Command raises it from
        /// its ChangeCanExecute method.
        /// </summary>
        public event EventHandler CanExecuteChanged;
        public bool CanExecute(object parameter) => canExecute?.Invoke(parameter) ?? true;
        public void Execute(object parameter) => execute(parameter);
    }

    public sealed class Command<T> : Command
    {
        /// <summary>
        /// With a parameter that isn't a T, this stub throws InvalidCastException when the command
        /// runs, and it accepts a null execute action, whereas Xamarin.Forms' Command&lt;T&gt;
        /// throws ArgumentNullException for a null action and skips execution when the parameter
        /// isn't valid for T.
        /// </summary>
        public Command(Action<T> execute) : base(o => execute(Cast(o))) { }
        public Command(Action<T> execute, Func<T, bool> canExecute) : base(o => execute(Cast(o)), o => IsValid(o) && canExecute(Cast(o))) { }
        static bool IsValid(object o) => o == null ? !typeof(T).IsValueType || Nullable.GetUnderlyingType(typeof(T)) != null : o is T;
        static T Cast(object o) => o == null ? default(T) : (T)o;
    }

    public class AutomationProperties
    {
        public static readonly BindableProperty IsInAccessibleTreeProperty = BindableProperty.CreateAttached("IsInAccessibleTree", typeof(bool?), typeof(AutomationProperties), null);
        public static readonly BindableProperty NameProperty = BindableProperty.CreateAttached("Name", typeof(string), typeof(AutomationProperties), null);
        public static void SetIsInAccessibleTree(BindableObject bindable, bool? value) => bindable.SetValue(IsInAccessibleTreeProperty, value);
        public static string GetName(BindableObject bindable) => (string)bindable.GetValue(NameProperty);
        public static void SetName(BindableObject bindable, string value) => bindable.SetValue(NameProperty, value);
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class HandlerAttribute : Attribute
    {
        protected HandlerAttribute(Type handler, Type target) { HandlerType = handler; TargetType = target; }
        public Type HandlerType { get; }
        public Type TargetType { get; }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportEffectAttribute : Attribute
    {
        public ExportEffectAttribute(Type effectType, string uniqueName) { EffectType = effectType; Id = uniqueName; }
        public Type EffectType { get; }
        public string Id { get; }
    }
}

namespace Xamarin.Forms.PlatformConfiguration
{
    public interface IConfigPlatform { }
    public sealed class iOS : IConfigPlatform { }
    public sealed class Android : IConfigPlatform { }
}

namespace Xamarin.Forms.PlatformConfiguration.iOSSpecific
{
    // Attached settings that only matter on iOS: stored, no effect here.
    public static class Page
    {
        public static readonly BindableProperty UseSafeAreaProperty = BindableProperty.Create("UseSafeArea", typeof(bool), typeof(Page), false);
    }
}

namespace Xamarin.Forms.PlatformConfiguration.AndroidSpecific
{
    public enum ToolbarPlacement { Default, Top, Bottom }
    public enum WindowSoftInputModeAdjust { Pan, Resize, Unspecified }

    public static class TabbedPage
    {
        public static readonly BindableProperty ToolbarPlacementProperty = BindableProperty.Create("ToolbarPlacement", typeof(ToolbarPlacement), typeof(TabbedPage), ToolbarPlacement.Top);
        public static readonly BindableProperty IsSwipePagingEnabledProperty = BindableProperty.Create("IsSwipePagingEnabled", typeof(bool), typeof(TabbedPage), true);
        public static readonly BindableProperty IsSmoothScrollEnabledProperty = BindableProperty.Create("IsSmoothScrollEnabled", typeof(bool), typeof(TabbedPage), true);
    }

    public static class Application
    {
        public static readonly BindableProperty WindowSoftInputModeAdjustProperty = BindableProperty.Create("WindowSoftInputModeAdjust", typeof(WindowSoftInputModeAdjust), typeof(Application), WindowSoftInputModeAdjust.Pan);
    }
}
