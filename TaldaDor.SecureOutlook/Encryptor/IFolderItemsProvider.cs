/*
 * Describes a source of folder items that can be fetched directly or in the background. It signals
 * start, completion and each received result set through events, keeps the last result, and can be
 * stopped.
 */
using TaldaDor.Proxy.Dto.Response;
using Microsoft.Office.Interop.Outlook;
using System;
using System.Web;

namespace TaldaDor.SecureOutlook.Encryptor
{

    public interface IFolderItemsProvider
    {

        event EventHandler Started;
        event EventHandler Completed;
        event EventHandler<FolderItemsProviderResult> ReceivedSet;
        FolderItemsProviderResult LastResult();
        void RetrieveItems(FolderItemReference folderReference, string personalKey=null, string searchTerms="");
        void RetrieveItemsAsync(FolderItemReference folderReference, string personalKey = null, string searchTerms = "");
        string GetFolderPersonalKeyHint(string folderId);
        void Terminate();
    }

}
