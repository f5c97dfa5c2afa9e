/*
 * Named string value; SubmissionMailRequest.SetProperty overwrites the first entry sharing its
 * name.
 */
using System;






namespace TaldaDor.SecureOutlook

{
    public class SubmissionMailRequestProperty

    {

        public String Name { get; set; }

        public String Value { get; set; }

    }

}
