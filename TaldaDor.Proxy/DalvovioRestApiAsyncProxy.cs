/*
 * Uploads an attachment to the service in the background and keeps the outcome in fields guarded
 * by a lock. A caller starts either UploadAttachAsync or UploadAttachAsyncV2. Each one clears the
 * shared state, builds a WebClient with the service headers and posts the body. WebClient progress
 * and completion are passed on through this object's own events. onUploadCompleted turns the reply
 * into an id or stores the error, and Result, Error and Success then read that stored state.
 * WaitCompletation blocks the caller until the completion handler or Cancel marks the upload as
 * finished.
 */
using System;
using System.Net;
using System.Text;
using TaldaDor.Proxy.Dto.Request;

namespace TaldaDor.Proxy
{
    /// <summary>
    /// Background attachment upload with progress events. One upload at a time per instance: each
    /// start resets the result and error and replaces _client.
    /// </summary>
    public class DalvovioRestApiAsyncProxy
    {
        /// <summary>
        /// Only the client of the latest upload is kept here, and Cancel reaches the running upload
        /// through this field.
        /// </summary>
        WebClient _client;
        string _apiKey;
        string _token;
        string _baseAddress;

        Exception _error;
        /// <summary>
        /// Set by both setResult and setError, so it means "finished" whatever the outcome.
        /// </summary>
        Boolean _completed;
        Boolean _cancelled;
        /// <summary>
        /// -1 means no id yet. Cancellation also sets it to -1.
        /// </summary>
        long _currentId = -1;
        /// <summary>
        /// Guards the id and the three state fields, because the completion handler and a polling
        /// caller read and write them from different contexts.
        /// </summary>
        object _lock = new object();

        /// <summary>
        /// Only stores the settings; no request is made until an upload starts.
        /// </summary>
        public DalvovioRestApiAsyncProxy(string baseAddress, string apiKey, string token)
        {
            this._baseAddress = baseAddress;
            this._apiKey = apiKey;
            this._token = token;
        }

        public event UploadProgressChangedEventHandler UploadProgressChanged;
        public event UploadDataCompletedEventHandler UploadCompleted;

        public void UploadAttachAsync(AttachmentContent attachment)
        {
            this.reset();
            // Version 1 sends the whole AttachmentContent as UTF-8 JSON, with the file name and
            // content inside the body.
            var jsonContent = ApiHelper.Serialize(attachment);
            var contentBytes = Encoding.UTF8.GetBytes(jsonContent);
            // The base address comes without a trailing slash, so "/PluginMail/Attach" is added
            // straight onto it.
            var uri = new Uri(_baseAddress + "/PluginMail/Attach");
            try
            {
                _client = new WebClient();
                // The uri passed to UploadDataAsync is already absolute, so BaseAddress is not
                // combined with it.
                _client.BaseAddress = _baseAddress;

                _client.Headers["Content-Type"] = "application/json; charset=utf-8";
                _client.Headers["ApiKey"] = _apiKey;
                _client.Headers["Platform"] = "OUTLOOK";
                _client.Headers["User-Agent"] = RestApiHelper.GetUserAgent();
                _client.Headers["Authorization"] = "token " + _token;

                // Both handlers are attached before the upload starts, so the completion and
                // progress of this request reach the proxy.
                _client.UploadDataCompleted += new UploadDataCompletedEventHandler(onUploadCompleted);
                _client.UploadProgressChanged += new UploadProgressChangedEventHandler(onUploadProgressChanged);
                // Returns at once. Network and HTTP failures come later through e.Error in
                // onUploadCompleted, not as exceptions here.
                _client.UploadDataAsync(uri, "Post", contentBytes);
            }
            catch (Exception e)
            {
                // Rethrowing with "throw e" resets the stack trace to this line.
                throw e;
            }
        }

        public void UploadAttachAsyncV2(AttachmentContent attachment)
        {
            this.reset();
            // Unlike version 1, no User-Agent header is set on this request.
            var uri = new Uri(_baseAddress + "/PluginMail/Attach/v2");
            try
            {
                _client = new WebClient();
                _client.BaseAddress = _baseAddress;

                _client.Headers["Content-Type"] = "application/json; charset=utf-8";
                _client.Headers["ApiKey"] = _apiKey;
                _client.Headers["Platform"] = "OUTLOOK";
                // The file name and the serialized fileParams travel in headers. The body is
                // attachment.content as given, while Content-Type still says JSON.
                _client.Headers["FileName"] = attachment.filename;
                _client.Headers["FileParams"] = ApiHelper.Serialize(attachment.fileParams);
                _client.Headers["Authorization"] = "token " + _token;

                _client.UploadDataCompleted += onUploadCompleted;
                _client.UploadProgressChanged += onUploadProgressChanged;
                _client.UploadDataAsync(uri, "Post", attachment.content);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Safe before any upload has started. The completion handler still runs afterwards with
        /// e.Cancelled set.
        /// </summary>
        public void Cancel()
        {
            lock (_lock)
            {
                // The flag is set even when no client exists yet, so a waiting WaitCompletation
                // returns on its next poll.
                _cancelled = true;
                if (_client != null)
                {
                    _client.CancelAsync();
                }
            }
        }

        public Boolean Cancelled()
        {
            lock (_lock)
            {
                return _cancelled;
            }
        }

        /// <summary>
        /// Polls every 200 ms with no timeout. A cancelled upload counts as success unless an error
        /// was recorded earlier.
        /// </summary>
        public Boolean WaitCompletation()
        {
            while (!isCompletedOrCancelled())
            {
                System.Threading.Thread.Sleep(200);
            }

            // Success only checks _error, so a completed upload whose id is -1 also returns true.
            return Success();
        }

        public Exception Error()
        {
            Exception err;
            lock (_lock)
            {
                err = _error;
            }

            return err;
        }

        public Boolean Success()
        {
            Boolean success = false;
            lock (_lock)
            {
                success = _error == null;
            }

            return success;
        }

        public long Result()
        {
            // Stays -1 while the upload runs and after a cancellation.
            long id = -1;
            lock (_lock)
            {
                id = _currentId;
            }

            return id;
        }

        private void setResult(long attachmentId)
        {
            lock (_lock)
            {
                _completed = true;
                // A cancelled upload stores -1 here and is still marked completed.
                _currentId = attachmentId;
            }
        }

        private void setError(Exception error)
        {
            lock (_lock)
            {
                _completed = true;
                _error = error;
            }
        }

        private void reset()
        {
            lock (_lock)
            {
                _currentId = -1;
                _completed = false;
                _cancelled = false;
                _error = null;
            }
        }

        private Boolean isCompletedOrCancelled()
        {
            Boolean done = false;
            lock (_lock)
            {
                // Either flag ends the wait. Cancel sets _cancelled at once, before WebClient
                // reports the cancellation.
                done = _completed || _cancelled;
            }

            return done;
        }

        private long attachmentId()
        {
            long id = -1;
            lock (_lock)
            {
                id = _currentId;
            }

            return id;
        }

        /// <summary>
        /// Runs on WebClient's completion context. A response that is not a JSON number makes
        /// Deserialize throw here, before UploadCompleted is raised, so no result or error is
        /// stored.
        /// </summary>
        void onUploadCompleted(object sender, UploadDataCompletedEventArgs e)
        {
            if (!e.Cancelled)
            {
                if (e.Error == null)
                {
                    // The reply bytes are read as UTF-8 text and parsed as a JSON number, so a
                    // body of "42" gives the id 42.
                    var id = ApiHelper.Deserialize<long>(Encoding.UTF8.GetString(e.Result));
                    this.setResult(id);
                }
                else
                {
                    this.setError(e.Error);
                }
            }
            else { setResult(-1); }

            // Raised after the result or error has been stored, so handlers can call Result or
            // Error. The sender is this proxy, not the WebClient.
            if (UploadCompleted != null) { this.UploadCompleted(this, e); }
        }

        void onUploadProgressChanged(object sender, UploadProgressChangedEventArgs e)
        {
            // The WebClient's progress arguments are passed on unchanged, with this proxy as the
            // sender.
            if (UploadProgressChanged != null) { UploadProgressChanged(this, e); }
        }
    }
}
