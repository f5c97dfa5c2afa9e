/*
 * Static entry point that converts account templates from service response types into domain
 * templates. Each method creates a fresh ServiceToDomainTemplateConverter and delegates to one of
 * its Convert overloads, so no converter state carries over between calls.
 */
using TaldaDor.SecureOutlook.Domain;
using TaldaDor.Proxy.Dto.Response;
using System.Collections.Generic;

namespace TaldaDor.SecureOutlook
{
    public static class ServiceToDomainConverter
    {
        public static List<Domain.Template> ConvertTemplates(AccountTemplates templates, string templatesType)
        {
            ServiceToDomainTemplateConverter converter = new ServiceToDomainTemplateConverter();
            return converter.Convert(templates, templatesType);
        }

        /// <summary>
        /// Converts a single template and passes the containing AccountTemplates along with it.
        /// </summary>
        public static Domain.Template ConvertTemplate(AccountTemplates templates, TaldaDor.Proxy.Dto.Response.Template template, string templateType)
        {
            ServiceToDomainTemplateConverter converter = new ServiceToDomainTemplateConverter();
            return converter.Convert(templates, template, templateType);
        }
    }
}
