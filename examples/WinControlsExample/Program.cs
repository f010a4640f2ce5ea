using System;
using System.ComponentModel;
using System.Reflection;
using Dalrivex.GraphicsMill.WinControls;

namespace WinControlsExample
{
    /// <summary>
    /// Prints the design-time descriptions of the Windows Forms types as a designer reads them.
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            foreach (Type type in new[] { typeof(BitmapAlignment), typeof(BitmapBackgroundStyle), typeof(ImageListType), typeof(IListViewImageList) })
            {
                var description = (DescriptionAttribute)TypeDescriptor.GetAttributes(type)[typeof(DescriptionAttribute)];
                Console.WriteLine("{0}: {1}", type.Name, description.Description);

                foreach (MemberInfo member in type.GetMembers(BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                {
                    if (!(member is FieldInfo) && !(member is MethodInfo))
                        continue;
                    var attribute = (DescriptionAttribute)Attribute.GetCustomAttribute(member, typeof(DescriptionAttribute));
                    if (attribute != null)
                        Console.WriteLine("  {0}: {1}", member.Name, attribute.Description);
                }
            }
        }
    }
}
