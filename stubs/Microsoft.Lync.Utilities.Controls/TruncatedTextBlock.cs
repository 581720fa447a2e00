// Stand-in for TruncatedTextBlock in the Lync client's Microsoft.Lync.Utilities.Controls
// library, which cannot be had: a panel around one TextBlock that tells, after its layout,
// whether the text is wider than the room it was given (PollUI then shows its tooltip).
using System;
using System.Windows;
using System.Windows.Controls;

namespace Microsoft.Lync.Internal.Utilities.Controls
{
    public class TruncatedTextBlock : Panel
    {
        public bool IsTruncated { get; private set; }

        protected override Size MeasureOverride(Size availableSize)
        {
            Size desired = new Size();
            foreach (UIElement child in Children)
            {
                child.Measure(new Size(double.PositiveInfinity, availableSize.Height));
                desired.Width = Math.Max(desired.Width, Math.Min(child.DesiredSize.Width, availableSize.Width));
                desired.Height = Math.Max(desired.Height, child.DesiredSize.Height);
            }
            return desired;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            bool truncated = false;
            foreach (UIElement child in Children)
            {
                truncated |= child.DesiredSize.Width > finalSize.Width;
                child.Arrange(new Rect(0, 0, finalSize.Width, finalSize.Height));
            }
            IsTruncated = truncated;
            return finalSize;
        }
    }
}
