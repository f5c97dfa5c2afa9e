/*
 * Attachment entry of a SubmissionMailRequest, stored through IDataAccess per request id.
 */
using System;




using Newtonsoft.Json;



namespace TaldaDor.SecureOutlook

{
    public class SubmissionMailRequestAttachment

    {

        public String Description { get; set; }

        public String ResourceId { get; set; }

    }

}
