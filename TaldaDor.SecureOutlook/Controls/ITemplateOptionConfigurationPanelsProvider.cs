/*
 * Declares how to get a configuration control for one template option, plus a delegate that takes
 * a credential control.
 */
using TaldaDor.SecureOutlook.Domain;

namespace TaldaDor.SecureOutlook.Controls
{
    public interface ITemplateOptionConfigurationPanelsProvider
    {
        OptionConfigurationControl GetOptionConfigurationPanel(Template template, TemplateOption option);
    }

    public delegate void updateControlDelegate(UserCredentialControl control);

}
