using TaldaDor.SecureOutlook.Domain;

namespace TaldaDor.SecureOutlook.Controls
{
    /// <summary>
    /// Gives the expiry, notify, resharing and watermark options their configuration panels, chosen
    /// by the option's type or, for options that carry none, by its id. Other options get none.
    /// </summary>
    public class TemplateOptionConfigurationPanelsProvider : ITemplateOptionConfigurationPanelsProvider
    {
        public OptionConfigurationControl GetOptionConfigurationPanel(Template template, TemplateOption option)
        {
            switch (option.Type ?? option.Id)
            {
                case "expiry":
                    return new ExpiryConfigurationControl();
                case "notify":
                    return new NotifyConfigurationControl();
                case "resharing":
                    return new ResharingConfigurationControl();
                case "watermark":
                    return new WatermarkConfigurationControl();
                default:
                    return null;
            }
        }
    }
}
