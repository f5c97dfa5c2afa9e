/*
 * Describes a modal dialog that picks a template from a supplied list and a share access level.
 * The caller sets and reads these properties around ShowDialog.
 */
using TaldaDor.Proxy.Dto.Enums;
using TaldaDor.SecureOutlook.Domain;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TaldaDor.SecureOutlook
{
    public enum EmailOptionsView
    {
        EmailOptionsView = 0,
        PersonalKeyView = 1
    }

    public interface IMessageOptionsDialog
    {
        DialogResult ShowDialog();

        List<Template> TemplateList { get; set; }

        Template CurrentTemplate { get; set; }

        ShareAccessType CurrentAccessLevel { get; set; }

        bool EnableOnlyLoginRequired { get; set; }

        bool PersonalKeyAssigned { get; set; }
    }
}
