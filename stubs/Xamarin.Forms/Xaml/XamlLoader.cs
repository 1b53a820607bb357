// Stand-in for Xamarin.Forms (not served here): the run-time XAML loader behind LoadFromXaml.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using Xamarin.Forms.Internals;
using DynamicResource = Xamarin.Forms.Internals.DynamicResource;

namespace Xamarin.Forms.Xaml
{
    public static class Extensions
    {
        public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType)
        {
            var id = XamlLoader.FindResourceId(callingType.Assembly, a => a.Type == callingType)
                ?? throw new XamlParseException($"No embedded XAML found for {callingType.FullName}", null);
            XamlLoader.Load(view, callingType.Assembly, id);
            return view;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static TXaml LoadFromXaml<TXaml>(this TXaml view, string xaml)
        {
            new XamlLoader(Assembly.GetCallingAssembly(), "xaml").LoadRoot(view, XDocument.Parse(xaml, LoadOptions.SetLineInfo).Root);
            return view;
        }
    }

    // One frame per object being built, innermost first: where {StaticResource} looks before the element tree.
    sealed class Frame
    {
        public readonly object Value; public readonly Frame Up;
        public Frame(object value, Frame up) { Value = value; Up = up; }
    }

    sealed class XamlLoader
    {
        internal const string FormsNs = "http://xamarin.com/schemas/2014/forms", XNs = "http://schemas.microsoft.com/winfx/2009/xaml",
            PrismNs = "http://prismlibrary.com", DesignNs = "http://xamarin.com/schemas/2014/forms/design",
            McNs = "http://schemas.openxmlformats.org/markup-compatibility/2006";
        const BindingFlags Inst = BindingFlags.Public | BindingFlags.Instance;
        static readonly string[] PrismNamespaces = { "Prism.Mvvm", "Prism.Navigation.Xaml", "Prism.Services.Dialogs", "Prism.Behaviors", "Prism.DryIoc", "Prism.Navigation", "Prism" };

        internal readonly Assembly Assembly; internal readonly string File;
        internal object Root;
        List<Action> deferred = new List<Action>();
        readonly HashSet<XAttribute> consumed = new HashSet<XAttribute>();
        HashSet<string> ignorable = new HashSet<string> { DesignNs, McNs };

        internal XamlLoader(Assembly assembly, string file) { Assembly = assembly; File = file; }

        internal static XamlResourceIdAttribute FindResourceId(Assembly assembly, Func<XamlResourceIdAttribute, bool> match) =>
            assembly.GetCustomAttributes<XamlResourceIdAttribute>().FirstOrDefault(match);

        internal static void Load(object view, Assembly assembly, XamlResourceIdAttribute id)
        {
            using (var stream = assembly.GetManifestResourceStream(id.ResourceId)
                ?? throw new XamlParseException($"Embedded resource {id.ResourceId} not found", null))
                new XamlLoader(assembly, id.Path).LoadRoot(view, XDocument.Load(stream, LoadOptions.SetLineInfo).Root);
        }

        internal void LoadRoot(object view, XElement e)
        {
            Root = view;
            try
            {
                var scope = new NameScope();
                NameScope.SetNameScope(view, scope);
                var name = (string)e.Attribute(XName.Get("Name", XNs));
                if (name != null) scope.RegisterName(name, view);
                Fill(view, e, new Frame(view, null), scope);
                RunDeferred();
            }
            catch (XamlParseException ex) when (!ex.Message.Contains(" in file ")) { throw Tag(ex); }
        }

        XamlParseException Tag(XamlParseException ex) => new XamlParseException($"{ex.UnformattedMessage} in file {File}", ex.XmlInfo, ex.InnerException ?? ex);
        internal XamlParseException Error(string message, IXmlLineInfo li, Exception inner = null) => new XamlParseException(message, li, inner);

        void RunDeferred()
        {
            var list = deferred; deferred = new List<Action>();
            foreach (var a in list) a();
        }

        // ---- types ----
        internal Type ResolveType(string ns, string name, IXmlLineInfo li, XElement context = null, bool extension = false)
        {
            int generic = 0;
            if (context?.Attribute(XName.Get("TypeArguments", XNs)) is XAttribute ta) generic = ta.Value.Split(',').Length;
            var t = extension ? FindType(ns, name + "Extension") : null;
            t = t ?? FindType(ns, name + (generic > 0 ? "`" + generic : ""));
            if (t == null && !name.EndsWith("Extension")) t = FindType(ns, name + "Extension");
            if (t == null) throw Error($"Type {name} not found in xmlns {ns}", li);
            if (generic > 0)
                t = t.MakeGenericType(context.Attribute(XName.Get("TypeArguments", XNs)).Value.Split(',').Select(a => ResolveTypeName(a.Trim(), context, li)).ToArray());
            return t;
        }

        internal Type ResolveTypeName(string qualified, XElement context, IXmlLineInfo li, bool extension = false)
        {
            var colon = qualified.IndexOf(':');
            var prefix = colon < 0 ? "" : qualified.Substring(0, colon);
            var ns = prefix == "" ? context.GetDefaultNamespace() : context.GetNamespaceOfPrefix(prefix);
            if (ns == null) throw Error($"Undeclared xmlns prefix '{prefix}'", li);
            return ResolveType(ns.NamespaceName, qualified.Substring(colon + 1), li, null, extension);
        }

        Type FindType(string ns, string name)
        {
            var forms = typeof(Element).Assembly;
            switch (ns)
            {
                case FormsNs:
                    return forms.GetType("Xamarin.Forms." + name) ?? forms.GetType("Xamarin.Forms.Xaml." + name);
                case XNs:
                    var sys = new[] { "String", "Object", "Boolean", "Char", "Byte", "Int16", "Int32", "Int64", "Single", "Double", "Decimal", "TimeSpan", "DateTime", "Uri", "Array" };
                    return sys.Contains(name) ? typeof(object).Assembly.GetType("System." + name) ?? typeof(Uri).Assembly.GetType("System." + name)
                        : forms.GetType("Xamarin.Forms.Xaml." + name);
                case PrismNs:
                    foreach (var asm in PrismAssemblies())
                        foreach (var n in PrismNamespaces)
                            if (asm.GetType(n + "." + name) is Type pt) return pt;
                    return null;
            }
            if (!ns.StartsWith("clr-namespace:")) return null;
            var parts = ns.Substring(14).Split(';');
            var asmName = parts.Skip(1).Select(p => p.Trim()).Where(p => p.StartsWith("assembly=")).Select(p => p.Substring(9).Trim()).FirstOrDefault();
            var assembly = string.IsNullOrEmpty(asmName) ? Assembly : LoadAssembly(asmName);
            return assembly?.GetType(parts[0].Trim() + "." + name);
        }

        Assembly LoadAssembly(string name)
        {
            if (name == "Xamarin.Forms.Core" || name == "Xamarin.Forms.Xaml" || name == "Xamarin.Forms") return typeof(Element).Assembly;
            if (Assembly.GetName().Name == name) return Assembly;
            try { return Assembly.Load(new AssemblyName(name)); }
            catch (Exception) { return AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == name); }
        }

        IEnumerable<Assembly> PrismAssemblies()
        {
            foreach (var r in Assembly.GetReferencedAssemblies().Concat(Root?.GetType().Assembly.GetReferencedAssemblies() ?? new AssemblyName[0]))
                if (r.Name.StartsWith("Prism")) try { Assembly.Load(r); } catch (Exception) { }
            return AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetName().Name.StartsWith("Prism"));
        }

        // ---- objects ----
        bool Ignored(XName name) => name.Namespace != XNamespace.None && ignorable.Contains(name.NamespaceName);

        object Create(XElement e, Frame up, NameScope scope)
        {
            var type = ResolveType(e.Name.NamespaceName, e.Name.LocalName, e, e);
            if (typeof(DataTemplate).IsAssignableFrom(type) && type.GetConstructor(new[] { typeof(Func<object>) }) != null) return CreateTemplate(e, type, up, scope);
            object obj;
            try
            {
                var args = e.Elements(XName.Get("Arguments", XNs)).FirstOrDefault();
                var factory = (string)e.Attribute(XName.Get("FactoryMethod", XNs));
                var text = e.Nodes().OfType<XText>().Select(t => t.Value).Aggregate("", (a, b) => a + b).Trim();
                if (args != null || factory != null)
                {
                    var values = args?.Elements().Select(a => Create(a, up, scope)).ToArray() ?? new object[0];
                    MethodBase m = factory != null
                        ? (MethodBase)type.GetMethods(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(x => x.Name == factory && x.GetParameters().Length == values.Length)
                        : type.GetConstructors().FirstOrDefault(c => c.GetParameters().Length == values.Length);
                    if (m == null) throw Error($"No constructor or factory method found for {type.Name} with {values.Length} arguments", e);
                    var ps = m.GetParameters();
                    var conv = values.Select((v, i) => XamlConverter.Convert(v, ps[i].ParameterType, null, Provider(e, up, scope, null, null))).ToArray();
                    obj = m is ConstructorInfo ci ? ci.Invoke(conv) : m.Invoke(null, conv);
                }
                else if (!e.HasElements && text.Length > 0 && ContentPropertyName(type) == null && !typeof(IEnumerable).IsAssignableFrom(type) || type == typeof(string))
                    obj = XamlConverter.Convert(text, type, null, Provider(e, up, scope, null, null));
                else if (type.IsValueType || type.GetConstructor(Type.EmptyTypes) != null)
                    obj = Activator.CreateInstance(type);
                else
                {
                    // e.g. Style(Type targetType) built from TargetType="Label"
                    var sp = Provider(e, up, scope, null, null);
                    var ctor = type.GetConstructors().FirstOrDefault(c => c.GetParameters().All(p => CtorAttribute(e, p) != null))
                        ?? throw Error($"Type {type.Name} has no parameterless constructor", e);
                    obj = ctor.Invoke(ctor.GetParameters().Select(p => { var a = CtorAttribute(e, p); consumed.Add(a); return XamlConverter.Convert(a.Value, p.ParameterType, null, sp); }).ToArray());
                }
            }
            catch (TargetInvocationException ex) { throw Error($"Creating {type.Name} failed: {ex.InnerException.Message}", e, ex.InnerException); }
            catch (Exception ex) when (!(ex is XamlParseException)) { throw Error($"Creating {type.Name} failed: {ex.Message}", e, ex); }
            var name = (string)e.Attribute(XName.Get("Name", XNs));
            if (name != null) scope.RegisterName(name, obj);
            if (obj is string || obj.GetType().IsPrimitive || (!e.HasElements && !e.Attributes().Any(a => !a.IsNamespaceDeclaration && a.Name.NamespaceName != XNs) && obj.GetType().IsValueType))
                return obj;
            Fill(obj, e, new Frame(obj, up), scope);
            if (obj is IMarkupExtension me) return me.ProvideValue(Provider(e, up, scope, null, null));
            return obj;
        }

        static XAttribute CtorAttribute(XElement e, ParameterInfo p) =>
            e.Attributes().FirstOrDefault(a => a.Name.Namespace == XNamespace.None && string.Equals(a.Name.LocalName, p.Name, StringComparison.OrdinalIgnoreCase));

        object CreateTemplate(XElement e, Type type, Frame up, NameScope scope)
        {
            var content = e.Elements().Where(c => !Ignored(c.Name)).ToList();
            if (content.Count > 1) throw Error("A DataTemplate can only hold one element", content[1]);
            Func<object> create = () =>
            {
                if (content.Count == 0) return null;
                var saved = deferred; deferred = new List<Action>();
                var inner = new NameScope { Parent = scope };
                try
                {
                    var o = Create(content[0], up, inner);
                    NameScope.SetNameScope(o, inner);
                    RunDeferred();
                    return o;
                }
                catch (XamlParseException ex) when (!ex.Message.Contains(" in file ")) { throw Tag(ex); }
                finally { deferred = saved; }
            };
            var template = Activator.CreateInstance(type, create);
            foreach (var a in e.Attributes().Where(a => !a.IsNamespaceDeclaration && a.Name.NamespaceName != XNs && !Ignored(a.Name)))
                SetProperty(template, e, a.Name, a.Value, a, new Frame(template, up), scope);
            return template;
        }

        static string ContentPropertyName(Type type) => type.GetCustomAttributes(typeof(ContentPropertyAttribute), true).OfType<ContentPropertyAttribute>().FirstOrDefault()?.Name;

        void Fill(object obj, XElement e, Frame frame, NameScope scope)
        {
            var mc = e.Attribute(XName.Get("Ignorable", McNs));
            if (mc != null)
                foreach (var p in mc.Value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                    if (e.GetNamespaceOfPrefix(p) is XNamespace ins) ignorable.Add(ins.NamespaceName);
            // resources first, so that attributes may use them (as XF fills resource dictionaries before applying properties)
            foreach (var pe in e.Elements().Where(c => c.Name.LocalName.EndsWith(".Resources") && !Ignored(c.Name)))
                SetPropertyElement(obj, e, pe, frame, scope);
            foreach (var a in e.Attributes().OrderBy(a => obj is Setter && a.Name.LocalName == "Property" ? 0 : 1))
            {
                if (a.IsNamespaceDeclaration || Ignored(a.Name)) continue;
                if (a.Name.NamespaceName == XNs)
                {
                    if (new[] { "Name", "Key", "Class", "FieldModifier", "TypeArguments", "DataType", "FactoryMethod", "ClassModifier" }.Contains(a.Name.LocalName)) continue;
                    throw Error($"Unknown attribute x:{a.Name.LocalName}", a);
                }
                if (obj is ResourceDictionary rd && a.Name.LocalName == "Source" && a.Name.Namespace == XNamespace.None) { LoadSource(rd, a.Value, a); continue; }
                if (consumed.Contains(a)) continue; // a constructor argument
                SetProperty(obj, e, a.Name, a.Value, a, frame, scope);
            }
            var content = new List<KeyValuePair<XElement, object>>();
            string text = null;
            foreach (var node in e.Nodes())
            {
                if (node is XElement c)
                {
                    if (Ignored(c.Name) || c.Name.LocalName.EndsWith(".Resources") || (c.Name.NamespaceName == XNs && c.Name.LocalName == "Arguments")) continue;
                    if (c.Name.LocalName.Contains('.')) SetPropertyElement(obj, e, c, frame, scope);
                    else content.Add(new KeyValuePair<XElement, object>(c, Create(c, frame, scope)));
                }
                else if (node is XText t && !string.IsNullOrWhiteSpace(t.Value)) text = (text ?? "") + t.Value;
            }
            var cp = ContentPropertyName(obj.GetType());
            if (text != null && content.Count == 0)
            {
                if (cp == null) throw Error($"Can not set the text content of {obj.GetType().Name}", e);
                SetProperty(obj, e, XName.Get(cp), text.Trim(), e, frame, scope);
            }
            if (content.Count == 0) return;
            if (obj is IDictionary<string, object> || (cp == null && obj is IList))
                foreach (var kv in content) AddItem(obj, kv.Value, kv.Key);
            else if (cp != null) Assign(obj, e, XName.Get(cp), content, frame, scope);
            else throw Error($"Can not set the content of {obj.GetType().Name} as it doesn't have a ContentPropertyAttribute", content[0].Key);
        }

        void SetPropertyElement(object obj, XElement e, XElement pe, Frame frame, NameScope scope)
        {
            var values = pe.Elements().Where(c => !Ignored(c.Name)).Select(c => new KeyValuePair<XElement, object>(c, Create(c, frame, scope))).ToList();
            if (values.Count == 0 && !string.IsNullOrWhiteSpace(pe.Value)) { SetProperty(obj, e, pe.Name, pe.Value.Trim(), pe, frame, scope); return; }
            Assign(obj, e, pe.Name, values, frame, scope, pe);
        }

        // Sets a property from element values: a single assignable value is set, otherwise each is added to the collection.
        void Assign(object obj, XElement e, XName name, List<KeyValuePair<XElement, object>> values, Frame frame, NameScope scope, IXmlLineInfo li = null)
        {
            var m = FindMember(obj, e, name, li ?? e);
            var type = m.Type;
            bool isCollection = type != typeof(string) && typeof(IEnumerable).IsAssignableFrom(type) && AddMethod(type) != null;
            if (!isCollection || (values.Count == 1 && (type.IsInstanceOfType(values[0].Value) || values[0].Value is IMarkupExtension)))
            {
                if (values.Count != 1) throw Error($"Property {name.LocalName} can only hold one value", values.Count > 1 ? values[1].Key : li ?? e);
                SetProperty(obj, e, name, values[0].Value, values[0].Key, frame, scope);
                return;
            }
            var collection = m.Get();
            if (collection == null)
            {
                if (!m.CanSet || type.IsInterface || type.IsAbstract) throw Error($"Property {name.LocalName} is null and can not be created", li ?? e);
                collection = Activator.CreateInstance(type);
                m.Set(collection);
            }
            foreach (var kv in values) AddItem(collection, kv.Value, kv.Key);
        }

        static MethodInfo AddMethod(Type type) =>
            type.GetMethods(Inst).FirstOrDefault(x => x.Name == "Add" && x.GetParameters().Length == 1)
            ?? type.GetInterfaces().SelectMany(i => i.GetMethods()).FirstOrDefault(x => x.Name == "Add" && x.GetParameters().Length == 1);

        void AddItem(object collection, object value, XElement src)
        {
            try
            {
                if (collection is IDictionary<string, object> dict)
                {
                    var key = (string)src.Attribute(XName.Get("Key", XNs));
                    if (key == null && value is Style style) key = style.TargetType.FullName;
                    if (key == null && value is ResourceDictionary merged && collection is ResourceDictionary rd) { rd.MergedDictionaries.Add(merged); return; }
                    if (key == null) throw Error("Resources in ResourceDictionary require a x:Key attribute", src);
                    // Entries go through the indexer, so a repeated x:Key raises no error here.
                    // Xamarin.Forms adds them with Add, which throws when the key is already
                    // present.
                    dict[key] = value;
                    return;
                }
                var add = AddMethod(collection.GetType());
                add.Invoke(collection, new[] { XamlConverter.Convert(value, add.GetParameters()[0].ParameterType, collection, null) });
            }
            catch (TargetInvocationException ex) { throw Error($"Adding {value?.GetType().Name} failed: {ex.InnerException.Message}", src, ex.InnerException); }
        }

        // ---- properties ----
        internal sealed class Member
        {
            public BindableProperty Property; public PropertyInfo Info; public EventInfo Event; public object Target; public string Name;
            public Type Type => Property?.ReturnType ?? Info?.PropertyType ?? Event?.EventHandlerType;
            public bool CanSet => Property != null ? Target is BindableObject && !Property.IsReadOnly : Info?.CanWrite == true;
            public object Get() => Property != null && Target is BindableObject b ? b.GetValue(Property) : Info?.GetValue(Target);
            public void Set(object value)
            {
                if (Property != null && Target is BindableObject b) b.SetValue(Property, value);
                else Info.SetValue(Target, value);
            }
        }

        Member FindMember(object obj, XElement e, XName name, IXmlLineInfo li)
        {
            var local = name.LocalName;
            Type owner = null;
            var dot = local.IndexOf('.');
            if (dot > 0)
            {
                var ns = name.Namespace == XNamespace.None ? e.GetDefaultNamespace().NamespaceName : name.NamespaceName;
                owner = ResolveType(ns, local.Substring(0, dot), li);
                local = local.Substring(dot + 1);
                if (owner.IsInstanceOfType(obj)) owner = null;
            }
            var m = new Member { Target = obj, Name = local };
            m.Property = FindBindableProperty(owner ?? obj.GetType(), local);
            if (owner == null)
            {
                for (var t = obj.GetType(); t != null && m.Info == null; t = t.BaseType)
                    m.Info = t.GetProperty(local, Inst | BindingFlags.DeclaredOnly);
                m.Event = obj.GetType().GetEvent(local, Inst);
            }
            if (m.Property == null && m.Info == null && m.Event == null)
                throw Error($"Cannot assign property \"{local}\": Property does not exist, or is not assignable, or mismatching type between value and property", li);
            return m;
        }

        internal static BindableProperty FindBindableProperty(Type type, string name) =>
            type.GetField(name + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy)?.GetValue(null) as BindableProperty;

        internal void SetProperty(object obj, XElement e, XName name, object value, IXmlLineInfo li, Frame frame, NameScope scope)
        {
            var m = FindMember(obj, e, name, li);
            try
            {
                if (m.Event != null && m.Property == null && m.Info == null)
                {
                    var handler = Root.GetType().GetMethod((string)value, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.FlattenHierarchy)
                        ?? throw Error($"No method {value} found on type {Root.GetType()}", li);
                    m.Event.AddEventHandler(obj, Delegate.CreateDelegate(m.Event.EventHandlerType, Root, handler));
                    return;
                }
                var sp = Provider(e, frame, scope, obj, (object)m.Property ?? m.Info, li);
                if (value is string s && s.StartsWith("{") && !s.StartsWith("{}")) value = new MarkupParser(this, sp).Parse(s);
                else if (value is string esc && esc.StartsWith("{}")) value = esc.Substring(2);
                if (value is IMarkupExtension ext && !m.Type.IsInstanceOfType(value)) value = ext.ProvideValue(sp);
                if (value is NoValue) return;
                if (obj is Setter && m.Name == "Value" && (value is BindingBase || value is DynamicResource)) { m.Set(value); return; }
                if (value is BindingBase binding && m.Property != null && obj is BindableObject bo) { bo.SetBinding(m.Property, binding); return; }
                if (value is BindingBase && !m.Type.IsInstanceOfType(value))
                    throw Error($"Cannot assign a Binding to property \"{m.Name}\": it is not a BindableProperty", li);
                if (value is DynamicResource dyn && !m.Type.IsInstanceOfType(value) && !(obj is Setter))
                {
                    // Here the load fails when no frame, parent element or Application resource
                    // holds the key. Xamarin.Forms only links the property to the key and leaves
                    // it at its default until such a resource appears.
                    if (!sp.TryFindResource(dyn.Key, out var res)) throw Error($"DynamicResource not found for key {dyn.Key}", li);
                    if (m.Property != null && obj is Element el) { el.SetDynamicResource(m.Property, dyn.Key); if (el.IsSet(m.Property)) return; }
                    value = res;
                }
                var type = obj is Setter setter && m.Name == "Value" && setter.Property != null ? setter.Property.ReturnType : m.Type;
                if (value is string str && type == typeof(BindableProperty)) value = ResolveBindableProperty(str, e, frame, li);
                else if (value is string name2 && type != typeof(string) && typeof(VisualElement).IsAssignableFrom(type))
                {
                    deferred.Add(() => m.Set(scope.FindByName(name2) ?? throw Error($"Can not find the object referenced by `{name2}`", li)));
                    return;
                }
                if (!m.CanSet && m.Info != null && AddMethod(m.Type) != null && m.Get() is object existing)
                {
                    AddItem(existing, value, li as XElement ?? e);
                    return;
                }
                if (!m.CanSet) throw Error($"Property \"{m.Name}\" is read-only", li);
                m.Set(XamlConverter.Convert(value, type, obj, sp));
            }
            catch (TargetInvocationException ex) { throw Error($"Setting {m.Name} failed: {ex.InnerException.Message}", li, ex.InnerException); }
            catch (Exception ex) when (!(ex is XamlParseException)) { throw Error($"Setting {m.Name} failed: {ex.Message}", li, ex); }
        }

        BindableProperty ResolveBindableProperty(string s, XElement e, Frame frame, IXmlLineInfo li)
        {
            var dot = s.LastIndexOf('.');
            Type owner;
            if (dot > 0) owner = ResolveTypeName(s.Substring(0, dot), e, li);
            else
            {
                owner = null;
                for (var f = frame; f != null && owner == null; f = f.Up)
                    owner = f.Value is Style st ? st.TargetType : f.Value?.GetType().GetProperty("TargetType")?.GetValue(f.Value) as Type;
                if (owner == null) throw Error($"Property {s} needs a TargetType", li);
            }
            return FindBindableProperty(owner, s.Substring(dot + 1)) ?? throw Error($"No property, bindable property, or event found for '{s}'", li);
        }

        void LoadSource(ResourceDictionary rd, string source, IXmlLineInfo li)
        {
            var path = source.StartsWith("/") ? source : Path.Combine(Path.GetDirectoryName(File) ?? "", source).Replace('\\', '/');
            var id = FindResourceId(Assembly, a => a.Path == path.TrimStart('/'))
                ?? FindResourceId(Assembly, a => source.StartsWith("/") && ("/" + a.Path).EndsWith(source, StringComparison.OrdinalIgnoreCase))
                ?? throw Error($"Resource '{source}' not found.", li);
            ResourceDictionary loaded;
            if (id.Type != null) loaded = (ResourceDictionary)Activator.CreateInstance(id.Type);
            else Load(loaded = new ResourceDictionary(), Assembly, id);
            // as in XF, the source's content is the dictionary's own (not one of its MergedDictionaries, which code may clear)
            foreach (var kv in loaded) rd[kv.Key] = kv.Value;
            foreach (var merged in loaded.MergedDictionaries.ToList()) rd.MergedDictionaries.Add(merged);
            rd.Source = new Uri(source, UriKind.RelativeOrAbsolute);
            if (id.Type != null) rd.MergedWith = id.Type;
        }

        internal XamlServiceProvider Provider(XElement e, Frame frame, NameScope scope, object target, object property, IXmlLineInfo li = null) =>
            new XamlServiceProvider(this, e, frame, scope, target, property, li ?? e);
    }

    sealed class XamlServiceProvider : IServiceProvider, IProvideValueTarget, IXamlTypeResolver, IRootObjectProvider, IXmlLineInfoProvider, IReferenceProvider
    {
        readonly XamlLoader loader; readonly XElement element; readonly Frame frame; readonly NameScope scope;
        public XamlServiceProvider(XamlLoader loader, XElement element, Frame frame, NameScope scope, object target, object property, IXmlLineInfo li)
        { this.loader = loader; this.element = element; this.frame = frame; this.scope = scope; TargetObject = target; TargetProperty = property; XmlLineInfo = li; }
        public object GetService(Type serviceType) => serviceType.IsInstanceOfType(this) ? this : null;
        public object TargetObject { get; }
        public object TargetProperty { get; }
        public object RootObject => loader.Root;
        public IXmlLineInfo XmlLineInfo { get; }
        public object FindByName(string name) => scope.FindByName(name);
        public Type Resolve(string qualifiedTypeName, IServiceProvider serviceProvider = null) => loader.ResolveTypeName(qualifiedTypeName, element, XmlLineInfo);
        internal Type ResolveExtension(string qualifiedTypeName) => loader.ResolveTypeName(qualifiedTypeName, element, XmlLineInfo, true);

        public bool TryFindResource(string key, out object value)
        {
            Frame last = null;
            for (var f = frame; f != null; last = f, f = f.Up)
            {
                var rd = f.Value as ResourceDictionary ?? (f.Value is IResourcesProvider rp && rp.IsResourcesCreated ? rp.Resources : null);
                if (rd != null && rd.TryGetValue(key, out value)) return true;
            }
            if (last?.Value is Element root && root.Parent != null && Element.TryFindResource(root.Parent, key, out value)) return true;
            if (Application.Current is Application app && app.IsResourcesCreated && app.Resources.TryGetValue(key, out value)) return true;
            value = null;
            return false;
        }
    }
}
