using System;

namespace TaldaDor.SecureOutlook.Managers
{
    /// <summary>
    /// Delegate utilizzate quando l'item corrente è cambiato nell'interfaccia grafica
    /// </summary>
    /// <param name="msg"></param>
    public delegate void MessageChanged (SubmissionMailRequest msg);
}
