// Stand-in for Xamarin.Forms (not served here): XamlCompilationAttribute, XamlFilePathAttribute, XamlResourceIdAttribute, XamlParseException.
using System;
using System.Xml;

namespace Xamarin.Forms.Xaml
{
    [Flags]
    public enum XamlCompilationOptions { Skip = 1 << 0, Compile = 1 << 1 }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Class, Inherited = false)]
    public sealed class XamlCompilationAttribute : Attribute
    {
        public XamlCompilationAttribute(XamlCompilationOptions xamlCompilationOptions) { XamlCompilationOptions = xamlCompilationOptions; }
        public XamlCompilationOptions XamlCompilationOptions { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class XamlFilePathAttribute : Attribute
    {
        /// <summary>
        /// The parameter has no [CallerFilePath] here, unlike Xamarin.Forms, so an attribute
        /// written without an argument gets an empty FilePath instead of the source file's path.
        /// </summary>
        public XamlFilePathAttribute(string filePath = "") { FilePath = filePath; }
        public string FilePath { get; }
    }

    // Written by the build step (Xamarin.Forms.targets): maps each embedded .xaml to its path and x:Class type.
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class XamlResourceIdAttribute : Attribute
    {
        public XamlResourceIdAttribute(string resourceId, string path, Type type) { ResourceId = resourceId; Path = path; Type = type; }
        public string ResourceId { get; set; }
        public string Path { get; set; }
        public Type Type { get; set; }
    }

    public class XamlParseException : Exception
    {
        public XamlParseException(string message, IXmlLineInfo xmlInfo, Exception innerException = null)
            : base(FormatMessage(message, xmlInfo), innerException) { XmlInfo = xmlInfo; UnformattedMessage = message; }
        public IXmlLineInfo XmlInfo { get; }
        internal string UnformattedMessage { get; }
        static string FormatMessage(string message, IXmlLineInfo info) =>
            info == null || !info.HasLineInfo() ? message : $"Position {info.LineNumber}:{info.LinePosition}. {message}";
    }
}
