/*
 * Checks the equality of the domain Template and TemplateOption, and how
 * ServiceToDomainTemplateConverter turns the service's template lists into domain templates. The
 * service alias names the Proxy response types, whose members are lowercase.
 */
using System.Collections.Generic;
using System.Linq;
using TaldaDor.SecureOutlook;
using TaldaDor.SecureOutlook.Domain;
using Xunit;
using service = TaldaDor.Proxy.Dto.Response;

namespace TaldaDor.Tests
{
    /// <summary>
    /// Templates as the add-in reads them from the service and compares them.
    /// </summary>
    public class TemplatesTests
    {
        /// <summary>
        /// Equals against null or a string is false, even when the string matches the Id of the
        /// template or the option.
        /// </summary>
        [Theory]
        [InlineData(null, null)]
        [InlineData("10", "expiry")]
        public void TemplateAndOptionEqualOnlyTheirOwnKind(string otherTemplate, string otherOption)
        {
            var template = new Template { Id = "10", Name = "Standard", Type = TemplateType.MESSAGE };
            template.Options["expiry"] = new TemplateOption { Id = "expiry", Label = "Expiry", Active = true };
            Assert.False(template.Equals(otherTemplate));
            Assert.False(template.Options["expiry"].Equals(otherOption));
            // A clone compares equal to its source.
            Assert.True(template.Equals(template.Clone()));
        }

        [Fact]
        public void CustomOptionsJoinTheTopLevelOnly()
        {
            var templates = new service.AccountTemplates();
            var watermark = new service.TemplateOption { label = "Watermark", check = false };
            watermark.options["onlyprint"] = new service.TemplateOption { label = "Only when printing", check = false };
            var standard = new service.Template { id = "10", name = "Standard" };
            standard.Options["watermark"] = watermark;
            templates.Message.Add(standard);
            // A custom item for message templates, separate from the standard template's own
            // options.
            templates.Custom.Message.Add(new service.CustomTemplateItem { id = "notify", label = "Notify on reading", required = new string[0] });

            Template converted = new ServiceToDomainTemplateConverter().Convert(templates, TemplateType.MESSAGE).Single();

            // The custom item is added to the top-level options of the converted template, next to
            // the template's own options. The keys are sorted to compare them.
            Assert.Equal(new[] { "notify", "watermark" }, converted.Options.Keys.OrderBy(k => k));
            // The nested option stays a child of its parent, and the custom item is not added at
            // that level.
            Assert.Equal(new[] { "onlyprint" }, converted.Options["watermark"].Childs.Keys);
        }
    }
}
