using TaldaDor.SecureOutlook.Domain;
using System;

namespace TaldaDor.SecureOutlook 
{
    /// <summary>
    /// A saved personal setting for an account, holding a template either as an object or as its
    /// flat Id, data and description fields.
    /// </summary>
    public class PersonalConfiguration 
    {
        /// <summary>
        /// New records start active, stamped with the current UTC time, with an empty description
        /// and a black colour, so IsComplete only needs the remaining fields filled in.
        /// </summary>
        public PersonalConfiguration() 
        {
            IsActive = true;
            LastUpdate = DateTime.UtcNow;
            Description = string.Empty;
            Color = "#000000";
        }

        public Int64 Id { get; set; }        
        public string Name { get; set; }
        public string Type { get; set; }
        public string DalvovioAccount { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Id de la plantilla
        /// </summary>
        public string TemplateId { get; set; }
        /// <summary>
        /// Json que recoge la configuración de la plantilla, es decir las opciones de envío de correo que se habían activado 
        /// que activación a la fecha se corresponden 
        /// </summary>
        public string TemplateData { get; set; }
        /// <summary>
        /// Descripción de la plantilla
        /// </summary>
        public string TemplateDescription { get; set; }
        /// <summary>
        /// Nivel de acceso que se definió para esta plantilla, solo funciona cuando se usan retenciones
        /// </summary>
        public Int32 AccessLevel { get; set; }
        /// <summary>
        /// Indica si está activa la plantilla
        /// </summary>
        public Boolean IsActive { get; set; }
        public DateTime LastUpdate { get; set; }
        public String Color { get; set; }

        /// <summary>
        /// Template asociada a un registro de PersonalConfiguration
        /// </summary>
        public Template Template { get; set; }

        /// <summary>
        /// Comprueba si la PersonaConfiguration tine todos los valores valorizados
        /// </summary>
        /// <param name="idValorizedChedk">Indica si la comprobación también incluye al Id, normalmente no incluido en la comprobación</param>
        /// <returns>True si está completo. False en caso contrario</returns>
        public Boolean IsComplete(Boolean idValorizedChedk = false) 
        {
            // Description is not checked, so an empty description still counts as complete. An
            // AccessLevel of -1 means unset; any other value, including 0, passes.
            var completed = !string.IsNullOrEmpty(this.Name)
                        && !string.IsNullOrEmpty(this.Type)
                        && !string.IsNullOrEmpty(this.DalvovioAccount)
                        && !string.IsNullOrEmpty(this.Color)
                        && isValorizedTemplate()
                        && this.AccessLevel != -1
                        && this.LastUpdate != DateTime.MinValue;
            // Id is skipped by default because a record that has not been stored yet still has Id
            // 0.
            if (idValorizedChedk) 
            {
                completed &= this.Id != 0;
            }
            return completed;
        }

        /// <summary>
        /// Comprueba si está totalmente valorizada la template o bien las propiedades "simples" de la misma
        /// a traves de TemplateDescription, TemplateId y TemplateData
        /// </summary>
        /// <returns>true si está totalmente valorizada, false en caso contrario</returns>
        private Boolean isValorizedTemplate() 
        {
            // A Template object alone is enough. Without one, all three flat template fields must
            // be non-empty, and a single empty field fails the whole check.
            var valorized = this.Template != null;
            if (!valorized) 
            {
                valorized = !string.IsNullOrEmpty(this.TemplateDescription)
                            && !string.IsNullOrEmpty(TemplateId)
                            && !string.IsNullOrEmpty(TemplateData);
            }
            return valorized;
        }
    }
}
