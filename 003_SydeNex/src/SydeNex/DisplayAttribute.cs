/*
 * Marks a field, at most once, with a display text kept in Description.
 */
using System;
namespace SydeNex
{
    [AttributeUsage(AttributeTargets.Field , AllowMultiple = false)]
    public class DisplayAttribute : Attribute
    {
        public DisplayAttribute(string display_name)
        {
            Description = display_name;
        }
    
        /// <summary>
        /// Has a public setter, so the constructor's text can be replaced later.
        /// </summary>
        public string Description { get; set; }
     
    }
}
