// Stand-in for Silverlight's System.Windows.Media.Color, the one Silverlight type that the
// model touches, so that tests/PollControl.Tests can compile the model here.
// The Silverlight build (src/PollControl.csproj) never compiles this file.
namespace System.Windows.Media
{
    /// <summary>
    /// Unlike Silverlight's Color, no == operator.
    /// </summary>
    public struct Color
    {
        public byte A;
        public byte R;
        public byte G;
        public byte B;

        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            Color c = new Color();
            c.A = a;
            c.R = r;
            c.G = g;
            c.B = b;
            return c;
        }
    }
}

// Empty: ExtensionMethods.cs names it in a using.
namespace System.Windows.Controls
{
}
