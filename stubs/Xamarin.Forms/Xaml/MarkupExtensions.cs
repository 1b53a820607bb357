// Stand-in for Xamarin.Forms (not served here): markup extensions ({Binding}, {StaticResource}, {x:Static}, ...).
using System;
using System.Reflection;
using System.Xml;

namespace Xamarin.Forms.Xaml
{
    public interface IMarkupExtension { object ProvideValue(IServiceProvider serviceProvider); }
    public interface IMarkupExtension<out T> : IMarkupExtension { new T ProvideValue(IServiceProvider serviceProvider); }
    public interface IProvideValueTarget { object TargetObject { get; } object TargetProperty { get; } }
    public interface IRootObjectProvider { object RootObject { get; } }
    public interface IXamlTypeResolver { Type Resolve(string qualifiedTypeName, IServiceProvider serviceProvider = null); }
    public interface IXmlLineInfoProvider { IXmlLineInfo XmlLineInfo { get; } }
    public interface IReferenceProvider { object FindByName(string name); }

    static class ServiceExtensions
    {
        public static T Get<T>(this IServiceProvider sp) where T : class => sp?.GetService(typeof(T)) as T;
        public static IXmlLineInfo Line(this IServiceProvider sp) => sp.Get<IXmlLineInfoProvider>()?.XmlLineInfo;
    }

    [ContentProperty(nameof(Path))]
    public sealed class BindingExtension : IMarkupExtension<BindingBase>
    {
        public string Path { get; set; } = Binding.SelfPath;
        public BindingMode Mode { get; set; } = BindingMode.Default;
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public string StringFormat { get; set; }
        public object Source { get; set; }
        public object FallbackValue { get; set; }
        public object TargetNullValue { get; set; }
        public string UpdateSourceEventName { get; set; }
        public BindingBase ProvideValue(IServiceProvider serviceProvider) =>
            new Binding(Path, Mode, Converter, ConverterParameter, StringFormat, Source)
            { FallbackValue = FallbackValue, TargetNullValue = TargetNullValue, UpdateSourceEventName = UpdateSourceEventName };
        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }

    [ContentProperty(nameof(Key))]
    public sealed class StaticResourceExtension : IMarkupExtension
    {
        public string Key { get; set; }
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Key == null) throw new XamlParseException("you must specify a key in {StaticResource}", serviceProvider.Line());
            if (serviceProvider.Get<XamlServiceProvider>() is XamlServiceProvider sp && sp.TryFindResource(Key, out var value)) return value;
            throw new XamlParseException($"StaticResource not found for key {Key}", serviceProvider.Line());
        }
    }

    [ContentProperty(nameof(Key))]
    public sealed class DynamicResourceExtension : IMarkupExtension<Internals.DynamicResource>
    {
        public string Key { get; set; }
        public Internals.DynamicResource ProvideValue(IServiceProvider serviceProvider)
        {
            if (Key == null) throw new XamlParseException("DynamicResource markup require a Key", serviceProvider.Line());
            return new Internals.DynamicResource(Key);
        }
        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }

    [ContentProperty(nameof(Member))]
    public sealed class StaticExtension : IMarkupExtension
    {
        public string Member { get; set; }
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            var dot = Member?.LastIndexOf('.') ?? -1;
            if (dot < 0) throw new XamlParseException("Syntax for x:Static is [Member=][prefix:]typeName.staticMemberName", serviceProvider.Line());
            var type = serviceProvider.Get<IXamlTypeResolver>().Resolve(Member.Substring(0, dot), serviceProvider);
            var name = Member.Substring(dot + 1);
            const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.FlattenHierarchy; // XamlC reaches internal resx members
            var p = type.GetProperty(name, flags);
            if (p != null) return p.GetValue(null);
            var f = type.GetField(name, flags);
            if (f != null) return f.GetValue(null);
            throw new XamlParseException($"No static member found for {Member}", serviceProvider.Line());
        }
    }

    [ContentProperty(nameof(Name))]
    public sealed class ReferenceExtension : IMarkupExtension
    {
        public string Name { get; set; }
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            var value = serviceProvider.Get<IReferenceProvider>()?.FindByName(Name);
            return value ?? throw new XamlParseException($"Can not find the object referenced by `{Name}`", serviceProvider.Line());
        }
    }

    [ContentProperty(nameof(TypeName))]
    public sealed class TypeExtension : IMarkupExtension<Type>
    {
        public string TypeName { get; set; }
        /// <summary>
        /// An unset TypeName is passed straight to the resolver here, unlike Xamarin.Forms, which
        /// throws InvalidOperationException when TypeName is not set.
        /// </summary>
        public Type ProvideValue(IServiceProvider serviceProvider) =>
            serviceProvider.Get<IXamlTypeResolver>().Resolve(TypeName, serviceProvider);
        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }

    public sealed class NullExtension : IMarkupExtension
    {
        public object ProvideValue(IServiceProvider serviceProvider) => null;
    }

    // Returned by {OnPlatform} when nothing matches: the property keeps its default.
    internal sealed class NoValue { public static readonly NoValue Instance = new NoValue(); }

    public sealed class OnPlatformExtension : IMarkupExtension
    {
        public object Android { get; set; }
        public object iOS { get; set; }
        /// <summary>
        /// Only Android and iOS are read here, and there are no Default, Converter or other
        /// platform values as in Xamarin.Forms. On any other platform, or when the matching value
        /// is null, NoValue is returned and the property keeps its value.
        /// </summary>
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            var value = Device.RuntimePlatform == Device.Android ? Android : Device.RuntimePlatform == Device.iOS ? iOS : null;
            if (value == null) return NoValue.Instance;
            return value;
        }
    }
}
