/*
 * Error record of a code and a message, stored per submission request through
 * IDataAccess.SetSubmissionMailRequestErrors and held in SubmissionMailRequest.Errors.
 */
using System;






namespace TaldaDor.SecureOutlook 

{
    public class MessageError

    {

        public MessageError(String code, String message) 

        {

            this.Code = code;

            this.Message = message;

        }

        /// <summary>
        /// Starts both fields as empty strings rather than null.
        /// </summary>
        public MessageError() 

        {

            this.Code = string.Empty;

            this.Message = string.Empty;

        }



        /// <summary>

        /// Código asociado al error

        /// </summary>

        public String Code { get; set; }



        /// <summary>

        /// Descripción del error

        /// </summary>

        public String Message { get; set; }

    }

}
