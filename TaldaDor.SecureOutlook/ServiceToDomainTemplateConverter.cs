/*
 * Builds domain Template objects from the service's account templates and merges in the account's
 * custom option definitions. For a given template type, it first collects that type's custom
 * options into a dictionary keyed by id, then converts each service template. Each template's
 * options combine the service options with those custom options: custom labels override service
 * labels, and custom children, required flags and value lists replace the converted ones. Custom
 * options that a template lacks are added as they are.
 */
using TaldaDor.SecureOutlook.Domain;
using TaldaDor.Proxy.Dto.Commons;
using System.Collections.Generic;
using service = TaldaDor.Proxy.Dto.Response;
using System;

namespace TaldaDor.SecureOutlook
{
    public class ServiceToDomainTemplateConverter
    {
        public List<Template> Convert(service.AccountTemplates templates, string templateType)
        {
            Dictionary<string, TemplateOption> customOptions = retrieveCustomOptions(templates, templateType);
            // Any type other than TemplateType.FILE selects the message templates.
            List<service.Template> serviceTemplates = templateType == TemplateType.FILE ? templates.File : templates.Message;
            return convertTemplates(serviceTemplates, customOptions, templateType);
        }

        public Template Convert(service.AccountTemplates templates, service.Template template, string templateType)
        {
            Dictionary<string, TemplateOption> customOptions = retrieveCustomOptions(templates, templateType);

            return convertTemplate(template, customOptions, templateType);
        }

        private List<Template> convertTemplates(List<service.Template> templates, Dictionary<string, TemplateOption> options, string templateType)
        {
            List<Template> domainTemplates = new List<Template>();
            foreach (service.Template template in templates)
            {
                domainTemplates.Add(convertTemplate(template, options, templateType));
            }

            return domainTemplates;
        }

        /// <summary>
        /// Every template receives the same customOptions dictionary, so added custom
        /// TemplateOption instances are shared between templates rather than copied.
        /// </summary>
        private static Template convertTemplate(service.Template serviceTemplate, Dictionary<string, TemplateOption> customOptions, string templateType)
        {
            return new Template()
            {
                Id = serviceTemplate.id,
                Name = serviceTemplate.name,
                Color = serviceTemplate.color,
                Type = templateType,
                Options = convertToDomainOptions(serviceTemplate.Options, customOptions)
            };
        }

        private static Dictionary<string, TemplateOption> convertToDomainOptions(Dictionary<string, service.TemplateOption> serviceOptions, Dictionary<string, TemplateOption> customOptions = null)
        {
            Dictionary<string, TemplateOption> domainOptions = new Dictionary<string, TemplateOption>();
            // A null service dictionary yields an empty result, and in that case custom options
            // are not added either.
            if (serviceOptions != null)
            {
                foreach (KeyValuePair<string, service.TemplateOption> option in serviceOptions)
                {
                    TemplateOption domainOption = convertOption(option.Key, option.Value, customOptions);
                    domainOptions[option.Key] = domainOption;
                }
                // For example, service options a and b with custom options b and c give a, then b
                // taking its label, children, Required and Values from the custom b, plus c as the
                // custom object itself.
                if (customOptions != null)
                {
                    foreach (TemplateOption option in customOptions.Values)
                    {
                        if (!domainOptions.ContainsKey(option.Id))
                        {
                            domainOptions[option.Id] = option;
                        }
                        else
                        {
                            domainOptions[option.Id].Childs = option.Childs;
                            domainOptions[option.Id].Required = option.Required;
                            domainOptions[option.Id].Values = option.Values;
                        }
                    }
                }
            }

            return domainOptions;
        }

        private static TemplateOption convertOption(string optionId, service.TemplateOption value, Dictionary<string, TemplateOption> customOptions)
        {
            // customOptions must not be null here; a custom option with the same id supplies the
            // label.
            string label = customOptions.ContainsKey(optionId) ? customOptions[optionId].Label : value.label;
            // Active mirrors the service check flag and Editable is its inverse, so a checked
            // option is locked. SelectedValue is kept as text, which
            // DomainToServiceTemplateConverter parses back with long.Parse. Children are converted
            // with an empty custom dictionary, so nested labels come from the service and nothing
            // custom is merged below the top level.
            return new TemplateOption()
            {
                Label = label,
                Id = optionId,
                Active = value.check,
                Editable = !value.check,
                SelectedKey = value.selected != null ? value.selected.id : null,
                SelectedValue = value.selected != null ? value.selected.value.ToString() : null,
                Childs = convertToDomainOptions(value.options, new Dictionary<string, TemplateOption>())
            };
        }

        private static Dictionary<string, TemplateOption> retrieveCustomOptions(service.AccountTemplates templates, string templatesType)
        {
            Dictionary<string, TemplateOption> options = new Dictionary<string, TemplateOption>();
            // Any type other than TemplateType.MESSAGE selects the file custom options. A later
            // item with the same id replaces an earlier one.
            List<service.CustomTemplateItem> customOptions = templatesType == TemplateType.MESSAGE ? templates.Custom.Message : templates.Custom.File;
            foreach (service.CustomTemplateItem serviceOption in customOptions)
            {
                TemplateOption option = convertCustomOption(serviceOption);
                options[option.Id] = option;
            }

            return options;
        }

        private static TemplateOption convertCustomOption(service.CustomTemplateItem serviceOption)
        {
            // Custom options are always editable. Their options and value lists are both nested
            // custom items, converted by the same recursion into Childs and Values.
            return new TemplateOption()
            {
                Id = serviceOption.id,
                Editable = true,
                Type = serviceOption.type,
                Label = serviceOption.label,
                Childs = convertCustomOptions(serviceOption.options),
                Values = convertCustomOptions(serviceOption.value),
                Required = serviceOption.required
            };
        }

        private static Dictionary<string, TemplateOption> convertCustomOptions(List<service.CustomTemplateItem> options)
        {
            Dictionary<string, TemplateOption> domainOptions = new Dictionary<string, TemplateOption>();
            // A null list gives an empty dictionary, so Childs and Values of custom options are
            // never null.
            if (options != null)
            {
                foreach (service.CustomTemplateItem serviceOption in options)
                {
                    TemplateOption domainOption = convertCustomOption(serviceOption);
                    domainOptions[domainOption.Id] = domainOption;
                }
            }

            return domainOptions;
        }
    }
}
