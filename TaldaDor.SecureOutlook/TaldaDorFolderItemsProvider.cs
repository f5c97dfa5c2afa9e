/*
 * Lists the contents of a remote folder through the REST proxy and maps them to FolderItem
 * results. The synchronous path stores its result with updateResult, while the asynchronous path
 * runs the same work on a task and reports through raiseStarted, raiseReceivedSet and
 * raiseCompleted. A lock-guarded termination flag is cleared at the start of each retrieval and
 * checked around the server call and in the error handlers, so a retrieval asked to stop drops its
 * result. A 401 response is turned into a personal-key request rather than a plain error.
 */
using TaldaDor.SecureOutlook.Encryptor;
using TaldaDor.Proxy;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using TaldaDor.Proxy.Dto.Response;
using System.Globalization;
using TaldaDor.Proxy.Dto.Request;

namespace TaldaDor.SecureOutlook
{
    public class TaldaDorFolderItemsProvider
        : AbstractFolderItemProvider
    {
        /// <summary>
        /// Source of proxies. A new proxy is created for each server call.
        /// </summary>
        private SessionInfo _session = null;
        private bool _terminate = false;
        /// <summary>
        /// Guards _terminate, which can be read and written from both the calling thread and the
        /// retrieval task.
        /// </summary>
        private object _objLock = new object();

        public TaldaDorFolderItemsProvider(SessionInfo session)
        {
            _session = session;
        }

        protected void requestTerminate()
        {
            lock (_objLock)
            {
                _terminate = true;
            }
        }

        protected void resetTerminate()
        {
            lock (_objLock)
            {
                _terminate = false;
            }
        }

        protected bool terminateRequired()
        {
            bool result = false;
            lock (_objLock)
            {
                result = _terminate;
            }
            return result;
        }

        /// <summary>
        /// Asks the server for the folder's personal-key hint through a new proxy.
        /// </summary>
        public override string GetFolderPersonalKeyHint(string folderId)
        {
            return _session.CreateProxy().GetObjectPersonalKeySuggestion(folderId);
        }

        public override void RetrieveItems(FolderItemReference folderReference, string personalKey = null, string searchTerms = "")
        {
            retrieveItems(folderReference, personalKey, searchTerms, false);
        }

        /// <summary>
        /// Returns at once. Results arrive only through the raised events, never through
        /// updateResult.
        /// </summary>
        public override void RetrieveItemsAsync(FolderItemReference folderReference, string personalKey = null, string searchTerms = "")
        {
            Task task = new Task(new Action(() =>
            {
                retrieveItems(folderReference, personalKey, searchTerms, true);
            }));
            task.Start();
        }

        private void retrieveItems(FolderItemReference folderReference, string personalKey, string searchTerms, bool raiseEvents)
        {
            // Clears any earlier stop request so that it does not abandon this run. A stop
            // requested before this point is therefore lost.
            resetTerminate();

            if (raiseEvents)
            {
                raiseStarted();
            }
            else
            {
                // In synchronous mode, the previously stored result is reset before the new one is
                // built.
                resetResult();
            }

            FolderItemsProviderResult result = new FolderItemsProviderResult();
            try
            {
                ObjectResponse objectResponse = null;
                if (!terminateRequired())
                {
                    DalvovioRestApiProxy proxy = _session.CreateProxy();
                    Proxy.Dto.Request.ObjectsRequest objectRequest = new Proxy.Dto.Request.ObjectsRequest()
                    {
                        ParentId = folderReference.ItemId,
                        PersonalKey = personalKey,
                        List = "3",
                        TabClassifiedAside = true,
                    };
                    // May throw a WebException, which is handled below.
                    objectResponse = proxy.GetObjects(objectRequest);
                }

                if (!terminateRequired() && objectResponse != null)
                {
                    FolderItem folder = new FolderItem();
                    folder.HasPersonalKey = !string.IsNullOrEmpty(personalKey);
                    // Names arrive HTML-encoded, so "A &amp; B" becomes "A & B".
                    folder.Name = WebUtility.HtmlDecode(objectResponse.location.name);
                    folder.ItemId = folderReference.ItemId;

                    // The folder id "-1000" takes its name from the localized label
                    // "my_files_folder_name" instead of the name sent by the server.
                    if (folderReference.ItemId == "-1000")
                    {
                        folder.Name = UIUtils.GetLocalizedLabel("my_files_folder_name");
                    }

                    result.Item = folder;

                    result.FirstSet = true;
                    foreach (var childObject in objectResponse.childrens)
                    {
                        FolderItem item = new FolderItem();
                        item.Name = WebUtility.HtmlDecode(childObject.name);
                        item.ItemId = childObject.id;
                        // LastUpdateTicks is used directly as a DateTime tick count.
                        item.Date = new DateTime(childObject.properties.LastUpdateTicks);
                        item.Size = getChildSize(childObject);
                        item.ItemType = (int)childObject.Type;
                        item.IsFolder = childObject.Type == Proxy.Dto.Commons.ObjectType.Folder;
                        item.HasPersonalKey = childObject.privateKey;

                        result.Childs.Add(item);
                    }
                    result.Success = true;
                }

            }
            catch (WebException e)
            {
                if (!terminateRequired())
                {
                    HttpWebResponse response = e.Response as HttpWebResponse;
                    // A 401 response sets RequirePersonalKey and returns an Item that carries only
                    // the folder id. Any other web error becomes a GENERIC error carrying the
                    // exception message.
                    if (response != null && response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        result.Item = new FolderItem();
                        result.Item.ItemId = folderReference.ItemId;
                        result.Success = false;
                        result.RequirePersonalKey = true;
                    }
                    else
                    {
                        result.Success = false;
                        result.ErrorCode = "GENERIC";
                        result.ErrorMessage = e.Message;
                    }
                }
            }
            catch (Exception e)
            {
                if (!terminateRequired())
                {
                    result.Success = false;
                    result.ErrorCode = "GENERIC";
                    result.ErrorMessage = e.Message;
                }
            }

            // In asynchronous mode, ReceivedSet is raised only if no stop was requested, but
            // Completed is always raised. In synchronous mode, the result is always stored, and it
            // is left unfilled if the run was stopped.
            if (raiseEvents)
            {
                if (!terminateRequired())
                {
                    raiseReceivedSet(result);
                }
                raiseCompleted();
            }
            else
            {
                updateResult(result);
            }
        }

        /// <summary>
        /// Returns -1 for folders and the reported size for every other object type.
        /// </summary>
        private long getChildSize(TaldaDor.Proxy.Dto.Commons.ObjectChild child)
        {
            if (child.Type == Proxy.Dto.Commons.ObjectType.Folder)
            {
                return -1;
            }
            else
            {
                return child.properties.Size;
            }
        }

        /// <summary>
        /// Parses with the format "dd/MM/yyyy hh:mm:ss" under the invariant culture. Because hh is
        /// the 12-hour clock, hours above 12 fail to parse, and any failure yields
        /// DateTime.MinValue.
        /// </summary>
        private DateTime getDate(string lastUpdateText)
        {
            DateTime lastUpdate = DateTime.MinValue;
            try
            {
                lastUpdate = DateTime.ParseExact(lastUpdateText, "dd/MM/yyyy hh:mm:ss", CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                lastUpdate = DateTime.MinValue;
            }

            return lastUpdate;
        }

        public override void Terminate()
        {

        }
    }
}
