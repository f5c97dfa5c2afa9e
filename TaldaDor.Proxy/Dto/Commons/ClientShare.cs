/*
 * Describes a share by id and template name plus a map of named option values, and gives it value
 * equality. Equals uses the hash codes as a quick reject, then compares Id and TemplateName, then
 * walks the option map, letting each ShareTemplateValue's own Equals compare nested content.
 */
using System.Collections.Generic;

namespace TaldaDor.Proxy.Dto.Commons
{
    public class ClientShare
    {
        public ClientShare()
        {
            Options = new Dictionary<string, ShareTemplateValue>();
        }

        public string Id { get; set; }
        public string TemplateName { get; set; }
        public Dictionary<string, ShareTemplateValue> Options { get; set; }

        /// <summary>
        /// The hash covers only Id and TemplateName joined as one string, so equal shares always
        /// hash alike. Id "ab" with TemplateName "c" collides with Id "a" and "bc", and Equals then
        /// tells them apart.
        /// </summary>
        public override int GetHashCode()
        {
            return ((Id ?? string.Empty) + (TemplateName ?? string.Empty)).GetHashCode();
        }

        public override bool Equals(object obj)
        {

            bool equals = false;
            ClientShare other = obj as ClientShare;
            if (other != null && this.GetHashCode() == other.GetHashCode())
            {
                equals = (this.Id == other.Id) && (this.TemplateName == other.TemplateName);
                equals &= this.equalsOptions(other.Options);
            }
            return equals;
        }

        /// <summary>
        /// Equal counts plus every key here found in the other map with an equal value means both
        /// maps hold the same pairs, since no extra key can remain.
        /// </summary>
        private bool equalsOptions(Dictionary<string, ShareTemplateValue> options)
        {
            bool equals = true;
            if(this.Options.Count == options.Count)
            {
                foreach (string key in this.Options.Keys)
                {
                    if (options.ContainsKey(key))
                    {
                        if (!this.Options[key].Equals(options[key]))
                        {
                            equals = false;
                            break;
                        }
                    }
                    else
                    {
                        equals = false;
                        break;
                    }
                }
            }
            else
            {
                equals = false;
            }

            return equals;
        }
    }
}
