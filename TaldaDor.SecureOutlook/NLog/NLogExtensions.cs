/*
 * Adds NLog Logger extension methods that write add-in state as aligned label/value lines. Mail
 * item location details, the session with its message and file templates, and permissions are
 * written at Debug level; server compatibility and share template options are written at Info
 * level. LogSession calls LogPermission, and LogClientTemplate walks a template's checked options
 * through LogClientTemplateOption, which calls itself for nested options with growing indentation.
 * The template methods catch their own exceptions and log them as errors, so a malformed template
 * does not break the caller.
 */
using TaldaDor.SecureOutlook;

using System.Linq;

using Microsoft.Office.Interop.Outlook;

using TaldaDor.Proxy.Dto.Commons;
using TaldaDor.Proxy.Dto.Response;
using TaldaDor.SecureOutlook.Domain;
using Template = TaldaDor.SecureOutlook.Domain.Template;

namespace NLog
{
    public static class NLogExtensions
    {
        public static void LogMailItem(this Logger log, MailItem item)
        {
            // OutlookHelpers may return null, in which case nothing is logged; the subject is read
            // from the item itself rather than from the property snapshot.
            MailItemProperties info = OutlookHelpers.GetMailItemProperties(item);
            if(info != null)
            {
                log.Debug("Proprietà MailItem");
                log.Debug("Account................: {0}", info.Account);
                log.Debug("Subject................: {0}", item.Subject);
                log.Debug("EntryId................: {0}", info.EntryId);
                log.Debug("StoreId................: {0}", info.StoreId);
                log.Debug("FullPath...............: {0}", info.FullPath);
                log.Debug("ParentEntryId..........: {0}", info.ParentFolderId);
                log.Debug("ParentNameId...........: {0}", info.ParentFolderName);
            }
        }

        public static void LogSession(this Logger log, SessionInfo session)
        {
            if (session != null)
            {
                // MessageTemplates and FileTemplates are enumerated without a null check, so both
                // must be set whenever the session is non-null.
                log.Debug("Sessione - EmailAccount: {0}, DalvovioAccount: {1}", session.EmailAccount, session.DalvovioAccount);
                log.Debug("Message templates");
                foreach(var template in session.MessageTemplates)
                {
                    log.Debug("{0}-{1}", template.Id, getTemplateDescription(template));
                }
                log.Debug("File templates");
                foreach (var template in session.FileTemplates)
                {
                    log.Debug("{0}-{1}", template.Id, getTemplateDescription(template));
                }
                log.LogPermission(session.Permissions);
            }
        }
        
        /// <summary>
        /// Missing parts become empty strings and are still joined by one space, e.g. Description
        /// null and Name Report give " Report".
        /// </summary>
        private static string getTemplateDescription(Template template)
        {
            return (template.Description != null ? template.Description : string.Empty) + " " + (template.Name != null ? template.Name : string.Empty);
        }

        /// <summary>
        /// Called directly or from LogSession; a null argument logs a single not-available line
        /// instead of the flags.
        /// </summary>
        public static void LogPermission(this Logger log, AccountPermissions permissions)
        {
            if (permissions != null)
            {
                log.Debug("Permessi utente: ");
                log.Debug($"Public sharing.....................: {permissions.PublicSharing}");
                log.Debug($"Custom template....................: {permissions.CustomTemplate}");
                log.Debug($"Private key........................: {permissions.PrivateKey}");
                log.Debug($"Contact manage.....................: {permissions.ContactManage}");
                log.Debug($"External domain sharing............: {permissions.ExternalDomainSharing}");
                log.Debug($"Public sharing require pk..........: {permissions.PublicSharingRequiredPK}");
                log.Debug($"Share by email.....................: {permissions.ShareByMail}");
            }
            else
                log.Debug("Informazioni sui permessi utente non disponibili");
        }

        /// <summary>
        /// Unlike the other methods, the argument is not null-checked or wrapped in try/catch, so a
        /// null value throws.
        /// </summary>
        public static void LogServerCompatibility(this Logger log, ServerCompatibility serverCompatibility)
        {
            log.Info("Server compatibility/information");
            log.Info("--------------------------------------------------------------------------");
            log.Info("Server version...................: {0}", serverCompatibility.ServerVersion);
            log.Info("Protocol version.................: {0}", serverCompatibility.ProtocolVersion);
            log.Info("HasExtendedAccessLevels..........: {0}", serverCompatibility.HasExtendedAccessLevels);
            log.Info("SupportStandAlonePersonalKey.....: {0}", serverCompatibility.SupportStandAlonePersonalKey);
        }

        public static void LogClientTemplate(this Logger log, ClientShare template)
        {
            try
            {
                log.Info("Template information");
                log.Info("Id...............................: {0}", template.Id);
                log.Info("Name.............................: {0}", template.TemplateName);
                log.Info("Options:");
                // Only options whose check flag is true are logged, each starting at indentation
                // level 1.
                foreach (var option in template.Options.Where(x => x.Value.check))
                {
                    log.LogClientTemplateOption(option.Key, option.Value, 1);
                }
            }
            catch(System.Exception e)
            {
                log.Error("Errore durante scrittura informazioni template", e);
            }
        }
        
        /// <summary>
        /// Returns indentation times indentationSize spaces, e.g. level 2 with the default size of
        /// 3 gives 6 spaces.
        /// </summary>
        private static string indent(int indentation, int indentationSize = 3)
        {
            return string.Empty.PadLeft(indentation * indentationSize);
        }

        /// <summary>
        /// Writes the option name at the given level, its own fields one level deeper, and the
        /// subfields of selected and watermark two levels deeper. Nested options are also logged
        /// two levels deeper, so for a top-level option at level 1 the fields sit at 6 spaces and
        /// its children at 9.
        /// </summary>
        public static void LogClientTemplateOption(this Logger log, string optionId, ShareTemplateValue option, int indentation = 0)
        {
            try
            {
                if(option == null)
                {
                    return;
                }

                log.Info("{0} Option.......: {1}", indent(indentation), optionId);
                log.Info("{0} Check........: {1}", indent(indentation + 1), option.check);
                log.Info("{0} Label........: {1}", indent(indentation + 1), option.label);
                if(option.selected != null)
                {
                    log.Info("{0} Selected:", indent(indentation + 1));
                    log.Info("{0} Selected.Id.....: {1}", indent(indentation + 2), option.selected.id);
                    log.Info("{0} Selected.Value..: {1}", indent(indentation + 2), option.selected.value);
                }
                else
                {
                    log.Info("{0} Selected: None", indent(indentation + 1));
                }
                log.Info("{0} Editable.....: {1}", indent(indentation + 1), option.editable);
                if (option.watermark != null)
                {
                    log.Info("{0} Watermark:", indent(indentation + 1));
                    log.Info("{0} Watermark.TextColor........: {1}", indent(indentation + 2), option.watermark.textColor);
                    log.Info("{0} Watermark.Text.............: {1}", indent(indentation + 2), option.watermark.text);
                    log.Info("{0} Watermark.BackgroundColor..: {1}", indent(indentation + 2), option.watermark.backgroundColor);
                }
                else
                {
                    log.Info("{0} Watermark: None", indent(indentation + 1));
                }
                // options must be non-null; the header is printed whenever the collection is
                // non-empty, so it can appear with nothing under it when no child is checked.
                if(option.options.Count > 0)
                {
                    log.Info("{0} Options:", indent(indentation + 1));
                    foreach(var childOption in option.options.Where(x => x.Value.check))
                    {
                        log.LogClientTemplateOption(childOption.Key, childOption.Value, indentation + 2);
                    }
                }
                else
                {
                    log.Info("{0} Options: None", indent(indentation + 1));
                }

            }
            catch(System.Exception e)
            {
                log.Error("Errore durante scrittura informazioni template", e);
            }
        }
    }
}
