using System;

using System.Collections.Generic;

using System.Linq;


using Newtonsoft.Json;

using TaldaDor.SecureOutlook.Domain;



namespace TaldaDor.SecureOutlook

{
    /// <summary>
    /// Request type codes: "E" for an encrypted message and "U" for an unencrypted one.
    /// </summary>
    public class SubmissionMailRequestTypes

    {

        public const string ENCRYPTED_MESSAGE = "E";

        public const string UNENCRYPTED_MESSAGE = "U";

    }



    /// <summary>
    /// A queued send request. Template, access, key and hint values are stored as name/value
    /// entries in Properties rather than in fields, so they are saved and loaded along with the
    /// property list.
    /// </summary>
    public class SubmissionMailRequest 
    {
        /// <summary>
        /// The lists start empty so the property helpers and callers never see null collections.
        /// </summary>
        public SubmissionMailRequest() 
        {
            this.Errors = new List<MessageError>();
            this.Properties = new List<SubmissionMailRequestProperty>();
            this.Attachments = new List<SubmissionMailRequestAttachment>();
        }

        public Int64 Id { get; set; }
        public String MailId { get; set; }
        public Int64 ParentMessageId { get; set; }
        public String DalvovioAccount { get; set; }
        public String EmailAccount { get; set; }
        public String AuthToken { get; set; }
        public String Status { get; set; }
        public Boolean Encryption { get; set; }
        public DateTime CreationDate { get; set; }

        /// <summary>
        /// Lista de errores de la solicitud.
        /// </summary>
        public List<MessageError> Errors { get; set; }

        /// <summary>
        /// Lista de propiedades de la solicitud.
        /// </summary>
        public List<SubmissionMailRequestProperty> Properties { get; set; }

        /// <summary>
        /// Lista de adjuntos de la solicitud.
        /// </summary>
        public List<SubmissionMailRequestAttachment> Attachments { get; set; }

        /// <summary>
        /// Establece el tipo de acceso (de lectura/escritura) del mensaje
        /// </summary>
        public string AccessType
        {
            // Returns null when no MESSAGE_ACCESS entry exists.
            get
            {
                return this.GetProperty(SubmissionMailRequestProps.PROP_ACCESS);
            }
            set
            {
                this.SetProperty(SubmissionMailRequestProps.PROP_ACCESS, value);
            }
        }

        /// <summary>
        /// Establece la clasificación (de cómo empezar a trabajar con TaldaDor) del mensaje
        /// </summary>
        public Template Template
        {
            // A new Template is deserialized from MESSAGE_TEMPLATE_DATA on every read, so changes
            // to the returned object are not stored until it is assigned back.
            get
            {
                return this.getTemplate();
            }
            // Writes both MESSAGE_TEMPLATE and MESSAGE_TEMPLATE_DATA. A null value fails when
            // template.Id is read.
            set
            {
                this.setTemplate(value);
            }
        }

        /// <summary>
        /// Establece el identificador de la clasificación asociada al mensaje
        /// </summary>
        public string TemplateId
        {
            get
            {
                return this.GetProperty( SubmissionMailRequestProps.PROP_TEMPLATE );
            }
            // Setting only the id leaves MESSAGE_TEMPLATE_DATA as it was, so Template can then
            // return data that belongs to a different id.
            set
            {
                this.SetProperty( SubmissionMailRequestProps.PROP_TEMPLATE, value );
            }
        }

        /// <summary>
        /// Especifica la clave que establece el usuario para proteger su correo en caso de que haya seleccionado el modo TaldaDor protegido
        /// </summary>
        public String PersonalKey
        {
            get
            {
                return this.GetProperty(SubmissionMailRequestProps.PROP_PERSONAL_KEY);
            }
            set
            {
                this.SetProperty(SubmissionMailRequestProps.PROP_PERSONAL_KEY, value);
            }
        }

        /// <summary>
        /// Especifica la pregunta que establece el usuario para proteger su correo en caso de que haya seleccionado el modo TaldaDor protegido
        /// </summary>
        public String PersonalKeyHint
        {
            get
            {
                return this.GetProperty(SubmissionMailRequestProps.PROP_PERSONAL_KEY_HINT);
            }
            set
            {
                this.SetProperty(SubmissionMailRequestProps.PROP_PERSONAL_KEY_HINT, value);
            }
        }

        /// <summary>
        /// Indica si el mensaje contiene archivos adjuntos
        /// </summary>
        public Boolean HasAttachments { get; set; }

        #region Métodos auxiliares
        /// <summary>
        /// Modifica o añade si no existe una propiedad de la solicitud en base a su nombre y valor
        /// </summary>
        /// <param name="name">Nombre de la propiedad</param>
        /// <param name="value">Valor de la propiedad</param>

        public void SetProperty(String name, String value)
        {
            // Names are matched by exact, case-sensitive comparison. Only the first match is
            // updated, so an entry is never duplicated through this method.
            var prop = this.Properties.Where(x => x.Name == name).FirstOrDefault();
            if (prop == null)
            {
                this.Properties.Add(
                new SubmissionMailRequestProperty()
                {
                    Name = name,
                    Value = value
                });
            }
            else
            {
                prop.Value = value;
            }
        }
        /// <summary>
        /// Obtiene el valor de una propiedad en base a su nombre
        /// </summary>
        public String GetProperty(string name)
        {
            // Returns null both when the name is missing and when the stored value is null.
            String result = null;
            var prop = this.Properties.Where(x => x.Name == name).FirstOrDefault();
            if (prop != null)
            {
                result = prop.Value;
            }
            return result;
        }
        /// <summary>
        /// Establece o modifica las propiedades de la solicitud. Cada clave del parámetro propertioes es el nombre de una propiedad de la solicitud y el valor
        /// son los valores para cada una de esas claves.
        /// </summary>
        /// <param name="properties">Diccionario con propiedades y valores a establecer en la solicitud.</param>
        public void InsertProperties(Dictionary<String, String> properties)
        {
            // Existing entries are overwritten and new names appended; entries missing from the
            // dictionary are kept.
            foreach (var key in properties.Keys)
            {
                SetProperty(key, properties[key]);
            }
        }
        /// <summary>
        /// Obtiene todas las propiedades de una solicitud.
        /// </summary>
        /// <param name="properties">Diccionario donde las claves y los valores son, respectivamente, el nombre y su valor de cada propiedad.</param>
        public void ExtractProperties(Dictionary<String, String> properties)
        {
            // Overwrites matching keys in the given dictionary. Where names repeat in the list,
            // the last value wins.
            foreach (var property in this.Properties)
            {
                properties[property.Name] = property.Value;
            }
        }
        /// <summary>
        /// Obtiene la template de una solicitud. Esta propiedad tiene el punto de mira en un objeto de plantilla. Los datos de la plantilla
        /// consisten en su configuración y su presencia en la cabecera del mensaje implica que el mismo debe procesarse como un mensaje TaldaDor
        /// (personal, protegido o institucional)
        /// </summary>
        /// <returns>Null si no hay ninguna plantilla especificada, una instancia de Template si la hay.</returns>
        private Domain.Template getTemplate() 
        {
            // The template stays null when there is no MESSAGE_TEMPLATE_DATA entry.
            Domain.Template template = null;

            var templateData = GetProperty(SubmissionMailRequestProps.PROP_TEMPLATE_DATA);
            if (templateData != null)
            {
                template = JsonConvert.DeserializeObject<Domain.Template>(templateData);
            }

            return template;
        }

        /// <summary>
        /// Establece el punto de mira de una solicitud sobre un objeto plantilla. Los datos de la plantilla consisten en su configuración y su las
        /// propiedades asociadas corresponden a la cabecera que debe leer la extensión con el fin de saber si debe tratar el mensaje como un mensaje TaldaDor
        /// (personal, seguro o institucional)
        /// </summary>
        /// <param name="template">Instancia de Template que especifica la configuración que debe llevar asociada el mensaje</param>
        private void setTemplate(Domain.Template template) 
        {
            // ReferenceLoopHandling.Serialize writes loops again instead of throwing, so a cyclic
            // option graph would never finish.
            var templateData = JsonConvert.SerializeObject(template, new JsonSerializerSettings 
            { 
            ReferenceLoopHandling = ReferenceLoopHandling.Serialize 
            });
            // The id is written alongside the data so that TemplateId reads match the serialized
            // template.
            this.SetProperty(SubmissionMailRequestProps.PROP_TEMPLATE, template.Id);
            this.SetProperty(SubmissionMailRequestProps.PROP_TEMPLATE_DATA, templateData);
        }

        #endregion
    }
}
