/*
 * Reads an Outlook item's Class property through reflection and casts the value to OlObjectClass.
 */
using Microsoft.Office.Interop.Outlook;
using System;

namespace PhishAlert.OP
{
    class OutlookReflection
    {
        public static OlObjectClass GetObjectClass(Object item)
        {
            return (OlObjectClass)ReflectionPropertyGetter.GetProperty(item, "Class");
        }
    }
}
