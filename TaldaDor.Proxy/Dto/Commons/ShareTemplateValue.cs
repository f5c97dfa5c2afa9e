/*
 * One option of a share template, holding a checked flag, editability, a label, a selected
 * id/value pair, a watermark and nested options of the same type. Equality is by value and
 * recursive: Equals compares the three scalar fields first and, only if they match, the selection,
 * the watermark and the nested option map. Values in that map call Equals again, down to any
 * depth. The hash uses only the scalar fields, a subset of what Equals checks, so equal values
 * always hash alike.
 */
using System;
using System.Collections.Generic;

namespace TaldaDor.Proxy.Dto.Commons
{
    public class ShareTemplateValue
    {
        public ShareTemplateValue()
        {
            // Starts with an empty option map, so a freshly built value has no nested options
            // rather than a null map.
            options = new Dictionary<string, ShareTemplateValue>();
        }
        public bool check { get; set; }
        public bool editable { get; set; }
        public string label { get; set; }
        public KeyValueLong selected { get; set; }
        public Dictionary<string, ShareTemplateValue> options { get; set; }
        public WatermarkTemplateValue watermark {get; set;}

        public override int GetHashCode()
        {
            Tuple<bool, bool, string> t = new Tuple<bool, bool, string>(this.check, this.editable, this.label);
            return t.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            bool equals = true;
            ShareTemplateValue other = obj as ShareTemplateValue;
            if (other != null)
            {
                // Any scalar mismatch settles the result as false without visiting the nested
                // members.
                if (this.check != other.check || this.editable != other.editable || this.label != other.label)
                {
                    equals = false;
                }
                else
                {
                    equals &= this.equalsSelected(other.selected);
                    equals &= this.equalsWatermark(other.watermark);
                    equals &= this.equalsOptions(other.options);
                }
            }
            else
            {
                equals = false;
            }

            return equals;
        }

        /// <summary>
        /// If both are null they count as equal, and if only one is null they do not; otherwise the
        /// watermark's own Equals decides.
        /// </summary>
        private bool equalsWatermark(WatermarkTemplateValue other)
        {
            bool equals = true;
            if (this.watermark != null)
            {
                if (other != null)
                {
                    equals = this.watermark.Equals(other);
                }
                else
                {
                    equals = false;
                }

            }
            else if (other != null)
            {
                equals = false;
            }

            return equals;
        }

        /// <summary>
        /// Same null rules as for the watermark: both missing match and one missing does not.
        /// Otherwise KeyValueLong compares id and value.
        /// </summary>
        private bool equalsSelected(KeyValueLong other)
        {
            bool equals = true;
            if (this.selected != null)
            {
                if (other != null)
                {
                    equals = this.selected.Equals(other);
                }
                else
                {
                    equals = false;
                }
            }
            else if (other != null)
            {
                equals = false;
            }

            return equals;
        }

        /// <summary>
        /// Maps match when both are null, or when both exist with the same count and every key here
        /// is in the other map with an equal value; the loop stops at the first mismatch.
        /// </summary>
        private bool equalsOptions(Dictionary<string, ShareTemplateValue> other)
        {
            bool equals = true;
            if (this.options != null)
            {
                if (other != null)
                {
                    if (this.options.Count == other.Count)
                    {
                        foreach (string key in this.options.Keys)
                        {
                            // ContainsKey is tested first so the indexer is never reached for an
                            // absent key, which would throw KeyNotFoundException.
                            if (!other.ContainsKey(key) || !this.options[key].Equals(other[key]))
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
                }
                else
                {
                    equals = false;
                }
            }
            else if (other != null)
            {
                equals = false;
            }

            return equals;
        }

    }
}
