// Stand-in for the host's Autodesk.AutoCAD.Runtime API: only the members that src/ calls.
using System;
using System.Globalization;

namespace Autodesk.AutoCAD.Runtime
{
    /// <summary>
    /// What the host calls when it loads a plug-in and when it closes.
    /// </summary>
    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }

    /// <summary>
    /// Names a type of the assembly whose methods hold commands.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class CommandClassAttribute : Attribute
    {
        public CommandClassAttribute(Type type) { Type = type; }
        public Type Type { get; }
    }

    /// <summary>
    /// Names the type the host creates and initializes when it loads the assembly.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ExtensionApplicationAttribute : Attribute
    {
        public ExtensionApplicationAttribute(Type type) { Type = type; }
        public Type Type { get; }
    }

    [Flags]
    public enum CommandFlags
    {
        Modal = 0
    }

    /// <summary>
    /// Marks a method as a command of the host.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string group, string globalName, string localizedNameId, CommandFlags flags)
        {
            GroupName = group;
            GlobalName = globalName;
            LocalizedNameId = localizedNameId;
        }
        public string GroupName { get; }
        public string GlobalName { get; }
        public string LocalizedNameId { get; }
    }

    public static class SystemObjects
    {
        public static DynamicLinker DynamicLinker { get; } = new DynamicLinker();
    }

    public class DynamicLinker
    {
        /// <summary>
        /// The product language: the stand-in host's is the UI culture of its process.
        /// </summary>
        public int ProductLcid => CultureInfo.CurrentUICulture.LCID;
    }
}
