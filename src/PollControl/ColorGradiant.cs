using System.Windows.Media;

namespace PollControl
{
    /// <summary>
    /// Settable properties and a parameterless constructor are what let XAML create it.
    /// </summary>
    public class ColorGradiant  // to be able to use in Xaml
    {
        public Color Top { get; set; }
        public Color Bottom { get; set; }
    }
}
