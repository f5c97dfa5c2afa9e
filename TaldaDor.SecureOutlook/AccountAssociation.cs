using System;




namespace TaldaDor.SecureOutlook 
{
    /// <summary>
    /// Links one mail client account to one TaldaDor account and holds the token and user details
    /// kept for that link.
    /// </summary>
    public class AccountAssociation
    {
        /// <summary>
        /// Display text for the association; the storage interface's add and update methods take no
        /// display name.
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// Corresponde al correo electrónico de Outlook
        /// </summary>
        public String EMailAccount { get; set; }

        /// <summary>
        /// Corresponde al correo electrónico de TaldaDor
        /// </summary>
        public String TaldaDorAccount { get; set; }

        /// <summary>
        /// Token del sistema de TaldaDor
        /// </summary>
        public String Token { get; set; }

        /// <summary>
        /// Id existente en TaldaDor
        /// </summary>
        public Int64 Id { get; set; }

        /// <summary>
        /// Indica si la ascoaciación está activa
        /// </summary>
        public Boolean Active { get; set; }

        /// <summary>
        /// Especifica si se realizó el inicio de sesión automatico
        /// </summary>
        public Boolean SingleSignOn { get; set; }

        /// <summary>
        /// Especifica si se está usando la autorizacion kerberos para inicio de sesion
        /// </summary>
        public Boolean KerberosAuth { get; set; }
        /// <summary>
        /// First name, last name and language are the user details passed to AddAccountAssociation
        /// and UpdateAccountAssociation.
        /// </summary>
        public String FirstName { get; set; }
        public String LastName { get; set; }
        public String Language { get; set; }
    }
}
