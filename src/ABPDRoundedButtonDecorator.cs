using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace BelneLia.BatchPlus.Operations.UserInterface
{
    /// <summary>
    /// Decorator that keeps a 1-pixel margin around its child and paints a pill shape whose
    /// gradient shifts while pressed.
    /// </summary>
    public class ABPDRoundedButtonDecorator : Decorator
    {
        public static readonly DependencyProperty IsPressedProperty;

        static ABPDRoundedButtonDecorator()
        {
            // Register the IsPressed dependency property
            IsPressedProperty = DependencyProperty.Register("IsPressed",
                                        typeof(bool),
                                        typeof(ABPDRoundedButtonDecorator),
                                    new FrameworkPropertyMetadata(false,
                                    FrameworkPropertyMetadataOptions.AffectsRender));
        }

        public bool IsPressed
        {
            set { SetValue(IsPressedProperty, value); }
            get { return (bool)GetValue(IsPressedProperty); }
        }

        protected override Size MeasureOverride(Size sizeAvailable)
        {
            // Start with a 2-pixel size requirement for the Decorator alone
            Size sizeRequired = new Size(2, 2);

            // Subtract the Decorator size for the child; less than 2 pixels offered leaves none.
            sizeAvailable.Width = Math.Max(0, sizeAvailable.Width - sizeRequired.Width);
            sizeAvailable.Height = Math.Max(0, sizeAvailable.Height - sizeRequired.Height);

            // If there's a child
            if (Child != null)
            {
                // Calculate the child's desired size
                Child.Measure(sizeAvailable);

                // Add the child's desired size to the Decorator
                sizeRequired.Width += Child.DesiredSize.Width;
                sizeRequired.Height += Child.DesiredSize.Height;
            }
            return sizeRequired;
        }

        protected override Size ArrangeOverride(Size sizeArrange)
        {
            // If there's a child
            if (Child != null)
            {
                // The child should be centered within the Decorator
                Point ptChild = new Point((sizeArrange.Width - Child.DesiredSize.Width) / 2,
                                           (sizeArrange.Height - Child.DesiredSize.Height) / 2);

                // But it shouldn't be placed beyond the upper-left corner
                ptChild.X = Math.Max(1, ptChild.X);
                // Keeps the child at least 1 pixel in, the border width. With a 100-wide arrange
                // and a 40-wide child, X is 30; with a child wider than the arrange, X is 1.
                ptChild.Y = Math.Max(1, ptChild.Y);

                // Now arrange the child
                Child.Arrange(new Rect(ptChild, Child.DesiredSize));
            }
            return sizeArrange;
        }

        protected override void OnRender(DrawingContext dc)
        {
            // Create a circular brush
            RadialGradientBrush brsh = new RadialGradientBrush(IsPressed ? ABPDMediaResources.scbBorder.Color : SystemColors.ControlLightLightColor, SystemColors.ControlColor);
            // Moving the gradient origin from the upper-left to the lower-right makes the button
            // look pressed in.
            brsh.GradientOrigin = IsPressed ? new Point(0.75, 0.75) : new Point(0.25, 0.25);

            // Draw a rounded rectangle with that brush
            dc.DrawRoundedRectangle(brsh,
                    new Pen(ABPDMediaResources.scbBorderLight, 1),
                    new Rect(new Point(0, 0), this.RenderSize),
                        RenderSize.Height / 2, RenderSize.Height / 2);
        }
    }
}
