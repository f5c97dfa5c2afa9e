/*
 * Turns a domain Template into a ClientShare for the service layer by handing it to a new
 * DomainToServiceTemplateConverter on each call.
 */
using TaldaDor.Proxy.Dto.Commons;
using TaldaDor.SecureOutlook.Domain;
using System;
using System.Text;

namespace TaldaDor.SecureOutlook
{
    public static class DomainToServiceConverter
    {
        public static ClientShare ConvertTemplate(Template template)
        {
            DomainToServiceTemplateConverter converter = new DomainToServiceTemplateConverter();
            return converter.Convert(template);
        }

    }
}
