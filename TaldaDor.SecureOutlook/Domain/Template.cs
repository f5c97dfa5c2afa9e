using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace TaldaDor.SecureOutlook.Domain 
{
    /// <summary>
    /// Representación de una plantilla (template) asociada al mensaje a enviar a través del componente TaldaDor SecureOutlook.
    /// Una plantilla define opciones y formatos de presentación del mensaje encriptados para que los destinatarios accedan a sus contenidos a través
    /// de un partner de TaldaDor.
    /// Una plantilla del tipo BOLLE_BOX - FILE representa qué se encriptará y se enviará a través del mensaje
    /// asociado.
    /// </summary>
    public class Template : ICloneable
    {
        /// <summary>
        /// Options starts empty, so the comparisons and GetTemplateOption can use it without null
        /// checks.
        /// </summary>
        public Template() 
        {
            Options = new Dictionary<string, TemplateOption>();
        }
        /// <summary>
        /// Identificador de la plantilla, proporcionado por TaldaDor.
        /// </summary>
        public String Id { get; set; }

        /// <summary>
        /// Nombre descriptivo de la plantilla, proporcionado por TaldaDor.
        /// </summary>
        public String Name { get; set; }

        /// <summary>
        /// Tipo de la plantilla. Lo más habitual es que sea una plantilla del tipo BOLLE_BOX - MESSAGE.
        /// </summary>
        public String Type { get; set; }

        /// <summary>
        /// Descripción amigable de la plantilla, proporcionado por TaldaDor.
        /// </summary>
        public String Description { get; set; }

        /// <summary>
        /// Color is part of Equals and IsEquivalent, so two templates that differ only in colour
        /// are not equal.
        /// </summary>
        public String Color { get; set; }

        /// <summary>
        /// Diccionario donde el nombre de la configuración de una plantilla es su clave y su valor es la configuración propiamente dicha.
        /// </summary>
        public Dictionary<String, TemplateOption> Options { get; set; }

        /// <summary>
        /// Equal hash codes, meaning the same Id, are checked before the cast. Type is never
        /// compared, so templates that differ only in Type are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var equals = false;
            // Two templates with null Id both hash to 0 and so go on to the field comparison.
            if ( obj is Template && obj.GetHashCode() == this.GetHashCode() ) 
            {
                var that = (Template) obj;
                equals = that.Id == this.Id 
                            && that.Name == this.Name 
                            && that.Description == this.Description 
                            && that.Color == this.Color;
                if (equals) 
                {
                    // Options are compared with TemplateOption.Equals, which also checks Editable,
                    // the selections and every raw property.
                    equals &= this.compareOptions(that.Options);
                }
            }
            return equals;
        }

        /// <summary>
        /// Compara dos templates atendiendo a sus propiedades. Si son iguales se retorna true, false en caso contrario
        /// </summary>
        /// <param name="other">Template a comparar</param>
        /// <returns>'true' si son la misma template o si son iguales atendiendo a su contenido. false en caso contrario</returns>
        public Boolean IsEquivalent(Template other) 
        {
            var equivalent = other.Id == this.Id
                            && other.Name == this.Name
                            && other.Description == this.Description
                            && other.Color == this.Color;
            if (equivalent) 
            {
                equivalent &= this.isOptionsEquivalent(other.Options);
            }
            
            return equivalent;
        }

        /// <summary>
        /// Compara la lista de opciones de dos templates diferentes
        /// </summary>
        /// <param name="options">object where match options</param>
        private bool isOptionsEquivalent(Dictionary<String, TemplateOption> options)
        {
            // Both dictionaries must hold the same keys. Equal counts plus every key of one being
            // found in the other proves this.
            bool eq = true;

            if (this.Options.Count == options.Count)
            {
                foreach (string k in options.Keys)
                {
                    if (this.Options.ContainsKey(k))
                    {
                        if (this.Options[k].IsEquivalent(options[k])) 
                        {
                            continue;
                        }
                    }
                    eq = false;
                    break;
                }
            }
            else
            {
                eq = false;
            }

            return eq;
        }

        /// <summary>
        /// Compara el listado de opciones con otro para comprobar si son iguales
        /// en valor
        /// </summary>
        /// <param name="options">opciones a comparar</param>
        /// <returns>true si todas son iguales, false en caso contrario</returns>
        private Boolean compareOptions(Dictionary<String, TemplateOption> options)
        {
            // Same key and count rule as isOptionsEquivalent, but each option is compared with the
            // strict Equals.
            bool eq = true;

            if (this.Options.Count == options.Count)
            {
                foreach (string k in options.Keys)
                {
                    if (this.Options.ContainsKey(k))
                    {
                        if (this.Options[k].Equals(options[k])) 
                        {
                            continue;
                        }
                    }
                    eq = false;
                    break;
                }
            }
            else
            {
                eq = false;
            }

            return eq;
        }
        public override int GetHashCode()
        {
            // Based only on Id, so it agrees with Equals, which requires the same Id.
            return this.Id == null ? 0 : this.Id.GetHashCode();
        }
        /// <summary>
        /// Options are cloned deeply, so changing a cloned option leaves the original untouched.
        /// </summary>
        public Object Clone() 
        {
            var cloned = new Template() 
                {
                    Id = this.Id,

                    Description = this.Description,
                    
                    Name = this.Name,
                    
                    Type = this.Type,

                    Color = this.Color
                };
            foreach( var option in this.Options ) 
            {
                cloned.Options.Add( option.Key, (TemplateOption)option.Value.Clone() );
            }

            return cloned;
        }

        /// <summary>
        /// Get template option setting by its settings identifier. If not exists return null
        /// </summary>
        /// <param name="optionId">setting identificator</param>
        /// <returns>template setting with requested identifier. Null if not exists</returns>
        public TemplateOption GetTemplateOption( String optionId ) 
        {
            TemplateOption option = null;
            if( this.Options.ContainsKey( optionId ) ) 
            {
                option = this.Options[ optionId ];
            }
            return option;
        }

        /// <summary>
        /// Indica si queda permitda la descarga de archivos para receptores externos al sistea
        /// </summary>
        /// <returns>true si se permite ak descarga de los archivo, false en caso contrario</returns>
        public Boolean PermitDownload() 
        {
            var downloadSetting = this.GetTemplateOption(TemplateOption.DenyDownloadOptionId);
            return ( downloadSetting == null ) || !downloadSetting.Active;
        }
    }

    /// <summary>
    /// Representación del modelo de una opción dentro de una plantilla TaldaDor
    /// </summary>
    public class TemplateOption : ICloneable 
    {
        /// <summary>
        /// Key de la propiedad activable que deniega descarga externa de archivos
        /// </summary>
        public const String DenyDownloadOptionId = "denyDownload";

        /// <summary>
        /// Shared empty array so Required never returns null and does not allocate when nothing is
        /// required.
        /// </summary>
        private static readonly string[] emptyRequired = new string[0];

        public TemplateOption() 
        {
            Properties = new Dictionary<string, string>();
            Childs = new Dictionary<string, TemplateOption>();
            Values = new Dictionary<string, TemplateOption>();
        }

        /// <summary>
        /// JsonIgnore prevents each value being written twice, since it is already serialized
        /// inside Properties.
        /// </summary>
        [JsonIgnore]
        public String Id { get { return this.GetProperty("ID"); } set { this.SetProperty( "ID", value ); } }
        [JsonIgnore]
        public String Label { get { return this.GetProperty("LABEL"); } set { this.SetProperty("LABEL", value); } }
        /// <summary>
        /// Flags are stored as "1" or "0". A missing key reads as false, and any other text also
        /// reads as false.
        /// </summary>
        [JsonIgnore]
        public Boolean Active { get { return this.GetProperty("ACTIVE", "0") == "1"; } set { this.SetProperty( "ACTIVE", value ? "1" : "0"); } }
        [JsonIgnore]
        public Boolean Editable { get { return this.GetProperty("EDITABLE", "0") == "1"; } set { this.SetProperty("EDITABLE", value ? "1" : "0"); } }
        [JsonIgnore]
        public String SelectedKey { get { return this.GetProperty("SELECTED_ID"); } set { this.SetProperty("SELECTED_ID", value); } }
        [JsonIgnore]
        public String SelectedValue { get { return this.GetProperty("SELECTED_VALUE"); } set { this.SetProperty("SELECTED_VALUE", value); } }
        [JsonIgnore]
        public String Type { get { return this.GetProperty("TYPE"); } set { this.SetProperty("TYPE", value); } }

        [JsonIgnore]
        public String[] Required
        {
            // Comma separated, for example "a,b" gives ["a","b"]. An empty or missing value gives
            // an empty array.
            get { return this.GetProperty("REQUIRED", "") != string.Empty ? this.GetProperty("REQUIRED", "").Split(',') : emptyRequired; }
            // A null value is ignored. An empty array stores "", which later reads back as no
            // requirements.
            set { if (value != null) this.SetProperty("REQUIRED", string.Join(",", value)); }
        }

        /// <summary>
        /// Diccionario donde las claves para cada propiedad es el nombre de la misma y su valor es el valor en sí
        /// </summary>
        public Dictionary<String, String> Properties { get; set; }

        /// <summary>
        /// Diccionario donde las claves para cada ajuste  es el identificador del mismo y su valor son la configuración propiamente dicha, es decir
        /// otra instancia de la clase TemplateOption.
        /// </summary>
        public Dictionary<String, TemplateOption> Childs { get; set; }

        /// <summary>
        /// Diccionario donde las claves para cada ajuste  es el identificador del mismo y su valor son la configuración propiamente dicha, es decir
        /// otra instancia de la clase TemplateOption.
        /// </summary>
        public Dictionary<string, TemplateOption> Values { get; set; }

        /// <summary>
        /// Obtiene el valor de una propiedad en base a su nombre.
        /// </summary>
        /// <param name="key">Nombre de la clave</param>
        /// <returns>An string if key exists in Option string. Null if not</returns>
        public String GetProperty(String key, String defaultValue = null) 
        {
            return this.Properties.ContainsKey(key) ? this.Properties[key] : defaultValue;
        }

        /// <summary>
        /// Sets an option property
        /// </summary>
        /// <param name="key">property key</param>
        /// <param name="val">property new value</param>
        public void SetProperty(String key, String val) 
        {
            // A null value never removes or changes an entry, so a property cannot be cleared
            // through this method.
            if( val != null) 
            {
                this.Properties[key] = val;
            }
        }

        /// <summary>
        /// Hash comes from the ID property only, which keeps it consistent with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return this.Id == null ? 0 : this.Id.GetHashCode();
        }

        /// <summary>
        /// Non-short-circuit &amp;, so the children are always compared even when the fields
        /// already differ. Editable, selections and Values are ignored here.
        /// </summary>
        public Boolean IsEquivalent(TemplateOption other) 
        {
            return (
                        other.Id == this.Id
                        && other.Label == this.Label
                        && other.Active == this.Active
                    ) & this.equivalentChilds( other.Childs );
        }
        /// <summary>
        /// Values is not part of the comparison. The properties check makes the field comparisons
        /// redundant, since those fields come from Properties.
        /// </summary>
        public override bool Equals(object obj)
        {
            bool eq = false;
        
            if (obj is TemplateOption && obj.GetHashCode() == this.GetHashCode() ) 
            {
                var that = obj as TemplateOption;
                eq = that.Id == this.Id
                        && that.Label == this.Label
                        && that.Active == this.Active
                        && that.Editable == this.Editable
                        && that.SelectedKey == this.SelectedKey
                        && that.SelectedValue == this.SelectedValue;
                eq &= this.equalsProperties( that.Properties );
                eq &= this.equalsChilds( that.Childs );
            }
            return eq;
        }

        /// <summary>
        /// Compara las propiedades de dos objetos TemplateOption
        /// </summary>
        /// <param name="properties">propiedades a comparar</param>
        /// <returns>true si ambos conjuntos de propiedades son iguales (en cuanto a su contenido)</returns>
        private bool equalsProperties(Dictionary<String, String> properties)
        {
            // Equal counts plus every key matching with an equal value proves that the two
            // dictionaries are the same.
            bool eq = true;
            if (properties.Count == this.Properties.Count)
            {
                foreach (string k in this.Properties.Keys)
                {
                    if (!properties.ContainsKey(k))
                    {
                        eq = false;
                        break;
                    }
                    else
                    {
                        if (properties[k] != this.Properties[k])
                        {
                            eq = false;
                            break;
                        }
                    }
                }
            }
            else
            {
                eq = false;
            }
            return eq;
        }

        /// <summary>
        /// Recursive: every child at every depth is compared with IsEquivalent.
        /// </summary>
        private Boolean equivalentChilds(Dictionary<String, TemplateOption> childs)
        {
            bool eq = true;
            if (childs.Count == this.Childs.Count)
            {
                foreach (string k in this.Childs.Keys)
                {
                    if (!childs.ContainsKey(k))
                    {
                        eq = false;
                        break;
                    }
                    else
                    {
                        if (!this.Childs[k].IsEquivalent(childs[k])) 
                        {
                            eq = false;
                            break;
                        }
                        
                    }
                }
            }
            else
            {
                eq = false;
            }
            return eq;
        }

        /// <summary>
        /// Compara los hijos de dos objetos de tipo TemplateOption
        /// </summary>
        /// <param name="childs">hijos a comparar</param>
        /// <returns>true si son iguales atendiendo a su contenido, false en caso contrario</returns>
        private bool equalsChilds(Dictionary<String, TemplateOption> childs)
        {
            // Recursive: every child at every depth is compared with the strict Equals.
            bool eq = true;

            if (childs.Count == this.Childs.Count)
            {
                foreach (string k in this.Childs.Keys)
                {
                    if (!childs.ContainsKey(k))
                    {
                        eq = false;
                        break;
                    }
                    else
                    {
                        if (!this.Childs[k].Equals(childs[k])) 
                        {
                            eq = false;
                            break;
                        }
                        
                    }
                }
            }
            else
            {
                eq = false;
            }
            return eq;           
        }

        /// <summary>
        /// Properties and Childs are copied deeply. Values entries refer to the same TemplateOption
        /// instances as the original.
        /// </summary>
        public Object Clone() 
        {
            var cloned = new TemplateOption();
            foreach( var prop in this.Properties ) 
            {
                cloned.Properties.Add( prop.Key, prop.Value );
            }
            foreach( var child in this.Childs ) 
            {
                cloned.Childs.Add( child.Key, (TemplateOption) child.Value.Clone() );
            }
            foreach( var values in this.Values ) 
            {
                cloned.Values.Add( values.Key, values.Value );
            }

            return cloned;
        }
    }
}
