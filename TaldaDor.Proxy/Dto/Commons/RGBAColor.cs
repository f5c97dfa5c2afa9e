/*
 * Color with four integer channels and value equality over all four.
 */
namespace TaldaDor.Proxy.Dto.Commons
{
    public class RGBAColor
    {
        public int R { get; set; }
        public int G { get; set; }
        public int B { get; set; }
        public int A { get; set; }

        /// <summary>
        /// XOR of the channels: R=1, G=2, B=3, A=0 gives 1^2=3, 3^3=0, 0^0=0. Reordered channels
        /// hash alike, but Equals still compares each one.
        /// </summary>
        public override int GetHashCode()
        {
            return this.R ^ this.G ^ this.B ^ this.A; 
        }

        public override bool Equals(object obj)
        {
            bool equals = false;
            RGBAColor other = obj as RGBAColor;
            if (other != null)
            {
                equals = this.R == other.R
                         && this.G == other.G
                         && this.B == other.B
                         && this.A == other.A;
            }

            return equals;
        }
    }
}
