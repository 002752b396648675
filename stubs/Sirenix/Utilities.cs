// Stand-in for Sirenix.Utilities' GetAttribute extension (Odin Inspector): an attribute of a type or member, written from the game's callers.
using System;
using System.Reflection;

namespace Sirenix.Utilities
{
    public static class MemberInfoExtensions
    {
        /// <summary>The first attribute of type T on the member (inherited ones too), or null.</summary>
        public static T GetAttribute<T>(this MemberInfo member) where T : Attribute
        {
            object[] attributes = member.GetCustomAttributes(typeof(T), true);
            return attributes.Length > 0 ? (T)attributes[0] : null;
        }
    }
}
