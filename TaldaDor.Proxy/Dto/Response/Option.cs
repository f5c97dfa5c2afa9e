/*
 * Option state as a value flag plus an editable flag.
 */
namespace TaldaDor.Proxy.Dto.Response
{
    public class Option
    {
        public bool Value { get; set; }
        public bool Editable { get; set; }
    }
}
