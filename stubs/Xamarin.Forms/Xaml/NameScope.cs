// Stand-in for Xamarin.Forms (not served here): name scopes filled by x:Name, and FindByName.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Xamarin.Forms.Internals
{
    public interface INameScope
    {
        object FindByName(string name);
        void RegisterName(string name, object scopedElement);
        void UnregisterName(string name);
    }

    public class NameScope : INameScope
    {
        static readonly ConditionalWeakTable<object, INameScope> scopes = new ConditionalWeakTable<object, INameScope>();
        readonly Dictionary<string, object> names = new Dictionary<string, object>();
        internal NameScope Parent;

        public object FindByName(string name) =>
            names.TryGetValue(name, out var o) ? o : Parent?.FindByName(name);

        public void RegisterName(string name, object scopedElement)
        {
            if (names.ContainsKey(name)) throw new ArgumentException($"An element with the name \"{name}\" already exists in this NameScope");
            names[name] = scopedElement;
        }

        public void UnregisterName(string name) => names.Remove(name);

        public static INameScope GetNameScope(object bindable) => scopes.TryGetValue(bindable, out var s) ? s : null;

        public static void SetNameScope(object bindable, INameScope value)
        {
            scopes.Remove(bindable);
            if (value != null) scopes.Add(bindable, value);
        }
    }
}

namespace Xamarin.Forms
{
    public static class NameScopeExtensions
    {
        public static T FindByName<T>(this Element element, string name)
        {
            for (Element e = element; e != null; e = e.Parent)
                if (Internals.NameScope.GetNameScope(e) is Internals.INameScope scope)
                    return (T)scope.FindByName(name);
            // With no name scope on the element or any parent this stub returns default, whereas
            // Xamarin.Forms throws InvalidOperationException.
            return default(T);
        }
    }
}
