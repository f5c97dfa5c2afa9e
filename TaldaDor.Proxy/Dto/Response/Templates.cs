/*
 * Template catalogues: GenericTemplates holds a File list and a Message list of any class type,
 * ShareTemplates fixes that type to Template, and AccountTemplates adds a Custom catalogue of
 * CustomTemplateItem. Template and TemplateOption form a tree through their option maps, and
 * CustomTemplateItem nests through its value and options lists.
 */
using System.Collections.Generic;

namespace TaldaDor.Proxy.Dto.Response
{
    public class GenericTemplates<T> where T : class
    {
        /// <summary>
        /// Both lists start empty, so every derived catalogue can be filled without null checks.
        /// </summary>
        public GenericTemplates()
        {
            File = new List<T>();
            Message = new List<T>();
        }

        public List<T> File { get; set; }
        public List<T> Message { get; set; }
    }

    public class ShareTemplates : GenericTemplates<Template>
    {
    }

    public class AccountTemplates : ShareTemplates
    {
        public AccountTemplates()
        {
            Custom = new GenericTemplates<CustomTemplateItem>();
        }

        public GenericTemplates<CustomTemplateItem> Custom { get; set; }
    }

    /// <summary>
    /// Uses public fields rather than properties; the nested value and options lists are null until
    /// assigned.
    /// </summary>
    public class CustomTemplateItem
    {
        public string id;
        public string label;
        public string type;
        public string tooltip;
        public List<CustomTemplateItem> value;
        public List<CustomTemplateItem> options;
        public string[] required;
    }

    public class Template
    {
        public Template()
        {
            Options = new Dictionary<string, TemplateOption>();
        }

        public string id { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public string color { get; set; }

        public Dictionary<string, TemplateOption> Options { get; set; }
    }

    public class TemplateOption
    {
        /// <summary>
        /// Each option starts with an empty nested map, so a leaf option has no children rather
        /// than a null map.
        /// </summary>
        public TemplateOption()
        {
            options = new Dictionary<string, TemplateOption>();
        }
        public string label { get; set; }
        public bool check { get; set; }
        public TemplateOptionSelected selected { get; set; }
        public string[] required { get; set; }
        public Dictionary<string, TemplateOption> options { get; set; }
    }

    public class TemplateOptionSelected
    {
        public string id { get; set; }
        public long value { get; set; }
    }
}
