/*
 * Turns the first base64 data-URI image in an Outlook mail's HTML body into an attachment
 * referenced by content ID. CustomizeEmail checks the body for a JPEG or PNG data-URI prefix and
 * extracts the encoded data with its position. The data is decoded into a temporary file, which is
 * attached with a fixed content ID, and the data URI in the body is then replaced with a matching
 * cid: reference. JPEG is searched before PNG, and only one image is converted per call.
 */
using Microsoft.Office.Interop.Outlook;
using System;
using System.IO;

namespace TaldaDor.SecureOutlook
{
  public  class MailCustomizationProvider
    {
        private const string PNG_LOGO_PREFIX = "data:image/png;base64,";
        private const string JPEG_LOGO_PREFIX = "data:image/jpeg;base64,";

        /// <summary>
        /// Does nothing when neither prefix occurs in the body; any further embedded image stays a
        /// data URI after the call.
        /// </summary>
        public void CustomizeEmail(MailItem mailItem)
        {
            try
            {
                string htmlBodyContent = mailItem.HTMLBody;

                if (existsEncodedCustomImage(htmlBodyContent))
                {
                    int imageStartIndex, imageEndIndex;
                    string base64Image;
                    string imageFormat;
                    extractBase64ImageFromMailBody(htmlBodyContent, out imageStartIndex, out imageEndIndex, out base64Image, out imageFormat);

                    // The attachment is added before the body is rewritten, so an image that cannot
                    // be decoded stays embedded in the body.
                    createImageAttachment(mailItem, base64Image, imageFormat);
                   

                    updateImageTagMailBody(mailItem, htmlBodyContent, imageStartIndex, imageEndIndex, imageFormat);
                }
            }
            catch (System.Exception e)
            {
                throw e;
            }
        }

        private void createImageAttachment(MailItem mailItem, string base64Image, string imageFormat)
        {
            string tempFileName = createAttachemntTempFile(base64Image, imageFormat);

            try
            {
                Attachment att= mailItem.Attachments.Add(tempFileName, OlAttachmentType.olByValue);
                // Sets the MAPI attachment content ID (PR_ATTACH_CONTENT_ID, string type) to
                // customLogoCid plus the extension, the same name that updateImageTagMailBody
                // writes after cid: in the body.
                att.PropertyAccessor.SetProperty("http://schemas.microsoft.com/mapi/proptag/0x3712001E", "customLogoCid."+imageFormat);
            }
            finally
            {
                // The attachment holds its own copy of the image.
                File.Delete(tempFileName);
            }
        }

        private string createAttachemntTempFile(string base64Image, string imageFormat)
        {
            // Throws FormatException when the extracted text is not valid base64, before any file
            // is created.
            byte[] imageBytes = Convert.FromBase64String(base64Image);

            // GetTempFileName creates an empty .tmp file; the image is written to a second path
            // with the format appended, and the empty file is deleted.
            string placeholderPath = Path.GetTempFileName();
            string filePath = placeholderPath +"."+imageFormat;

            File.WriteAllBytes(filePath, imageBytes);
            File.Delete(placeholderPath);
            return filePath;
        }

        /// <summary>
        /// Cuts out everything from the start of the data-URI prefix up to, but not including, the
        /// closing quote, so the surrounding attribute keeps its quotes and now reads
        /// cid:customLogoCid.png or cid:customLogoCid.jpg.
        /// </summary>
        private void updateImageTagMailBody(MailItem mailItem, string text, int startIndex, int endIndex, string imageFormat)
        {
           
            var firstPart = text.Substring(0, startIndex);
            var secondPart = text.Substring(endIndex);
            mailItem.HTMLBody = firstPart+"cid:customLogoCid."+ imageFormat + secondPart;
        }

        private bool existsEncodedCustomImage(string htmlBodyContent)
        {
            return htmlBodyContent.Contains(MailCustomizationProvider.JPEG_LOGO_PREFIX) || htmlBodyContent.Contains(MailCustomizationProvider.PNG_LOGO_PREFIX);
        }

       
        /// <summary>
        /// A JPEG prefix wins even when a PNG one appears earlier in the text; the format is
        /// reported as jpg or png, the extension later used for the temp file and the content ID.
        /// </summary>
        private  void extractBase64ImageFromMailBody(string text, out int startIndex, out int endIndex, out string base64Image, out string imageFormat)
        {
        
            startIndex = text.IndexOf(MailCustomizationProvider.JPEG_LOGO_PREFIX);
            if(startIndex!=-1)
            {
                imageFormat = "jpg";
            }
            else
            {
                startIndex = text.IndexOf(MailCustomizationProvider.PNG_LOGO_PREFIX);
                imageFormat = "png";
            }
           
            if (startIndex != -1)
            {
                // The encoded data is taken to end at the first double quote after the prefix.
                // Example: a PNG prefix (22 characters) at index 10 with the quote at 132 gives
                // 132 - 10 - 22 = 100 base64 characters starting at index 32.
                endIndex = text.IndexOf('"', startIndex);

                int prefixLength = imageFormat=="png" ? MailCustomizationProvider.PNG_LOGO_PREFIX.Length : MailCustomizationProvider.JPEG_LOGO_PREFIX.Length;
                int lengthBase64Encoded = endIndex - startIndex - prefixLength;

                base64Image = text.Substring(startIndex+ prefixLength, lengthBase64Encoded);
            }
            else
            {
                throw new System.Exception("Impossibile recuperare informazioni immmagine embedded");
            }
        }


    }
}
