/*
 * Template type names passed as templateType to the IDataAccess account template calls.
 */
using System;

namespace TaldaDor.SecureOutlook.Domain
{
    public static class TemplateType
    {
        public static String MESSAGE = "MESSAGE";
        public static String FILE = "FILE";
    }
}
