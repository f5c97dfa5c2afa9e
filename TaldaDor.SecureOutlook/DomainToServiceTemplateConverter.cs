/*
 * Maps a domain Template into the ClientShare object sent to the service. It copies the name and
 * id, then rebuilds the option tree recursively: each option becomes a ShareTemplateValue whose
 * children go through the same conversion, and a selected key/value pair becomes a KeyValueLong.
 */
using TaldaDor.SecureOutlook.Domain;
using TaldaDor.Proxy.Dto.Commons;
using System.Collections.Generic;

namespace TaldaDor.SecureOutlook
{
    public class DomainToServiceTemplateConverter
    {
        public ClientShare Convert(Template template)
        {
            return new ClientShare()
            {
                TemplateName = template.Name,
                Id = template.Id,
                Options = convertOptions(template.Options)
            };
        }

        /// <summary>
        /// Rekeys each entry by the option's own Id rather than the incoming key, so Add throws if
        /// two options share an Id. The dictionary must not be null, which includes every nested
        /// Childs dictionary.
        /// </summary>
        private Dictionary<string, ShareTemplateValue> convertOptions(Dictionary<string, TemplateOption> options)
        {
            Dictionary<string, ShareTemplateValue> serviceOptions = new Dictionary<string, ShareTemplateValue>();
            foreach (TemplateOption option in options.Values)
            {
                serviceOptions.Add(option.Id, convertOption(option));
            }

            return serviceOptions;
        }
        private ShareTemplateValue convertOption(TemplateOption domainOption)
        {
            return new ShareTemplateValue()
            {
                label = domainOption.Label,
                check = domainOption.Active,
                editable = domainOption.Editable,
                options = convertOptions(domainOption.Childs),
                selected = convertSelected(domainOption)
            };
        }
        private KeyValueLong convertSelected(TemplateOption domainOption)
        {
            // Stays null when no key is selected, so the service receives no selection.
            KeyValueLong serviceSelected = null;
            if (domainOption.SelectedKey != null)
            {
                // A missing value becomes 0, and "12" becomes 12. long.Parse throws on text that
                // is not a whole number.
                long selectedValue = domainOption.SelectedValue != null ? long.Parse(domainOption.SelectedValue) : 0L;
                serviceSelected = new KeyValueLong(domainOption.SelectedKey, selectedValue);
            }

            return serviceSelected;
        }
    }
}
