/*
 * Name and value pair returned as a list by IDataAccess.GetMetaDatas.
 */
using System;






namespace TaldaDor.SecureOutlook 

{
    public class MetaData

    {

        public String Name { get; set; }

        public String Value { get; set; }

    }

}
