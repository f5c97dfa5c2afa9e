/*
 * Watermark settings of a share template value: text plus text and background colors, compared
 * when ShareTemplateValue checks equality.
 */
namespace TaldaDor.Proxy.Dto.Commons
{
    public class WatermarkTemplateValue
    {
        public string text { get; set; }
        public RGBAColor textColor { get; set; }
        public RGBAColor backgroundColor { get; set; }

        /// <summary>
        /// Null text hashes as the empty string and a null color contributes 0, so the hash never
        /// throws on missing members.
        /// </summary>
        public override int GetHashCode()
        {
            return (this.text ?? string.Empty).GetHashCode()
                    ^ (this.textColor != null ? this.textColor.GetHashCode() : 0)
                    ^ (this.backgroundColor != null ? this.backgroundColor.GetHashCode() : 0);
        }

        public override bool Equals(object obj)
        {
            bool equals = false;
            WatermarkTemplateValue other = obj as WatermarkTemplateValue;
            if (other != null)
            {
                equals = this.text == other.text && this.textColor == other.textColor
                                                 && this.backgroundColor == other.backgroundColor;
            }

            return equals;
        }
    }
}
