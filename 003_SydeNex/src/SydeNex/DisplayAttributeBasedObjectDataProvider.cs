/*
 * Turns enum values into display text: the Description of the DisplayAttribute on each enum field,
 * or the member name when there is none. GetDisplayList applies this to every value of an enum
 * type for binding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Data;

namespace SydeNex
{
    public class DisplayAttributeBasedObjectDataProvider : ObjectDataProvider
    {
        public static object GetDisplayName(Enum enum_obj)
        {
            // The value must match a declared member, since its name is used to find the field.
            var display_attr = enum_obj.GetType()
                .GetRuntimeField(enum_obj.ToString())
                .GetCustomAttributes(typeof(DisplayAttribute), false)
                .SingleOrDefault()
                as DisplayAttribute;

            if(display_attr == null) {
                return enum_obj.ToString();
            }
            return display_attr.Description;
        }

        public List<object> GetDisplayList(Type type)
        {
            return Enum.GetValues(type)
                       .OfType<Enum>()
                       .Select(GetDisplayName)
                       .ToList();
        }
    }
}
