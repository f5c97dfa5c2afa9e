/*
 * Base for folder item providers. Subclasses do the retrieval and use the protected helpers to
 * raise Started, ReceivedSet and Completed. They also merge each received set into one result,
 * which LastResult returns. Without a call to resetResult, a new retrieval appends its items to
 * the previous run's result.
 */
using System;
using System.Collections.Generic;


namespace TaldaDor.SecureOutlook.Encryptor
{
    public abstract class AbstractFolderItemProvider : IFolderItemsProvider
    {
        private FolderItemsProviderResult lastResult;

        public abstract void RetrieveItemsAsync(FolderItemReference folderReference, string personalKey = null, string searchTerms = "");

        public abstract void RetrieveItems(FolderItemReference folderReference, string personalKey = null, string searchTerms = "");

        public abstract void Terminate();

        public abstract string GetFolderPersonalKeyHint(string folderId);

        public event EventHandler Started;
        public event EventHandler Completed;
        public event EventHandler<FolderItemsProviderResult> ReceivedSet;


        public AbstractFolderItemProvider()
        {
            lastResult = null;
        }

        public FolderItemsProviderResult LastResult()
        {
            return lastResult;
        }

        /// <summary>
        /// Each raise helper does nothing when no handler is attached.
        /// </summary>
        protected void raiseStarted()
        {
            if (Started != null)
                Started(this, EventArgs.Empty);
        }

        protected void raiseCompleted()
        {
            if (Completed != null)
                Completed(this, EventArgs.Empty);
        }

        protected void resetResult()
        {
            lastResult = null;
        }

        /// <summary>
        /// The first set becomes the result object itself. Later sets only add their Childs to it,
        /// so their other fields, such as Success or ErrorCode, are dropped.
        /// </summary>
        protected void updateResult(FolderItemsProviderResult resultSet)
        {
            if (lastResult == null)
                lastResult = resultSet;
            else
                lastResult.Childs.AddRange(resultSet.Childs);
        }

        protected void raiseReceivedSet(FolderItemsProviderResult resultSet)
        {
            if (ReceivedSet != null)
                ReceivedSet(this, resultSet);
        }
    }
}
