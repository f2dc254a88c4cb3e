/*
 * Holds one slide show entry as a Base64 string and a link.
 */
namespace IxveNor.Setup.Models.Installation
{
    public class SlideShowElement
    {
        public string Base64String { get; set; }
        public string Link { get; set; }
    }
}
