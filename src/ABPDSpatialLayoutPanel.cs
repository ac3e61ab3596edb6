/*
 * Provides a StackPanel section of a scheme-driven form, laid out vertically only for the exact
 * string "Vertical". It can highlight itself on mouse enter with a quick fill and a slow fade, and
 * it keeps an optional section indicator line as tall as the panel. Adornment add, remove and
 * clear calls are forwarded to a display adornments handler. Unwind detaches the panel and tears
 * down the surrounding tree: it gathers unwinders among its siblings and children, clears its
 * scheme node's links, and unwinds what it gathered.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Collections.Generic;

using BelneLia.BatchPlus.Types;


namespace BelneLia.BatchPlus.Operations.UserInterface
{
    internal class ABPDSpatialLayoutPanel: StackPanel, ABPDDisplayModifier, ABPDUnwinder
	{
        private string sName;
        private string sSectionType;
        /// <summary>
        /// Any value other than exactly "Vertical", including a null argument, gives horizontal
        /// layout.
        /// </summary>
        private string sOrientation = "Horizontal";
        private ABPDDisplayAdornamentsServiceHandler dash;
		
        /// <summary>
        /// When set, its Y2 is kept equal to the panel's ActualHeight on every size change.
        /// </summary>
        public Line SectionIndicator { get; set; }
        public SchemeNode SchemeNode { get; set; }

		// Construction
		//
		public ABPDSpatialLayoutPanel(SchemeNode snArg, string sSectionTypeArg, string sNameArg, string sOrientationArg)
		{
            SchemeNode = snArg;
			sName = sNameArg;
			sSectionType = sSectionTypeArg;

            if (sOrientationArg != null)
                sOrientation = sOrientationArg;

			if(sOrientation == "Vertical")
			{ 
				Orientation = Orientation.Vertical;
			}
			else
			{
				Orientation = Orientation.Horizontal;
			}

			MouseEnter += new System.Windows.Input.MouseEventHandler(Event_MouseEnter);
			MouseLeave += new System.Windows.Input.MouseEventHandler(Event_MouseLeave);
			SizeChanged += new SizeChangedEventHandler(Event_SizeChanged);

            // The handler receives this panel in both argument positions; adornment calls below
            // depend on it.
            dash = new ABPDDisplayAdornamentsServiceHandler(this, this);
		}

        ~ABPDSpatialLayoutPanel()
        {
        }

        /// <summary>
        /// Tear-down cascades: besides its own children, any unwinder siblings left in a WrapPanel
        /// or ABPDSpatialLayoutPanel parent are also unwound. Everything is collected first and
        /// unwound at the end, so removals from parent collections do not happen during the
        /// enumerations.
        /// </summary>
        public void Unwind()
        {
            List<ABPDUnwinder> lsUnwind = new List<ABPDUnwinder>();

            WrapPanel w;
            Panel p = this.Parent as Panel;
            // Only these two parent kinds detach the panel; under any other parent it is not
            // removed and no siblings are gathered.
            if(p is WrapPanel)
            {
                w = p as WrapPanel;
                w.Children.Remove(this);
                foreach (UIElement uie in w.Children)
                    if (uie is ABPDUnwinder)
                        lsUnwind.Add(uie as ABPDUnwinder);
            }
            else if (p is ABPDSpatialLayoutPanel)
            {
                ABPDSpatialLayoutPanel s = (p as ABPDSpatialLayoutPanel);
                s.Children.Remove(this);
                foreach (UIElement uie in s.Children)
                    if (uie is ABPDUnwinder)
                        lsUnwind.Add(uie as ABPDUnwinder);
            }

            dash = null;

            foreach (UIElement uie in this.Children)
                if (uie is ABPDUnwinder)
                    lsUnwind.Add(uie as ABPDUnwinder);
            this.Children.Clear();
            if (SchemeNode != null)
            {
                // The node's Control is cleared only if it still points at this panel; its data,
                // EGO and owner links are cleared in any case.
                if (SchemeNode.Control == this) SchemeNode.Control = null;
                SchemeNode.DataEGO = null;
                SchemeNode.DataElement = null;
                SchemeNode.Owner = null;
            }
            SchemeNode = null;

            // The recursive unwinds run after this panel has left its parent and dropped its node,
            // so a sibling's Unwind no longer finds it among the parent's children.
            foreach (ABPDUnwinder uw in lsUnwind)
                uw.Unwind();
            lsUnwind.Clear();
            return;
        }
		private void Event_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			if(SectionIndicator != null)
			{
				SectionIndicator.Y2 = this.ActualHeight;
			}
		}

        /// <summary>
        /// Animations are static and shared by all panels. Entering a panel gives it a new brush,
        /// and leaving fades that panel's own brush.
        /// </summary>
        private static ColorAnimation caBackgroundFill = new ColorAnimation(Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF),
            Color.FromArgb(0xFF, 0xF0, 0xF8, 0xFF), new Duration(TimeSpan.FromMilliseconds(1)),FillBehavior.HoldEnd);
        /// <summary>
        /// Both animations use HoldEnd so the final colour stays: the fill reaches the pale tint in
        /// 1 ms, and the fade returns to white over 1500 ms.
        /// </summary>
        private static ColorAnimation caBackgroundEmpty = new ColorAnimation(Color.FromArgb(0xFF, 0xF0, 0xF8, 0xFF),
            Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF), new Duration(TimeSpan.FromMilliseconds(1500)), FillBehavior.HoldEnd);
        private Brush bhBackground = null;

		private void Event_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
		{
			if(HighlightOnInteraction)
			{
                // A fresh brush on each enter means the animation starts from white on a brush no
                // earlier fade is running on.
                bhBackground = new SolidColorBrush(Brushes.White.Color);
                Background = bhBackground;
				bhBackground.BeginAnimation(SolidColorBrush.ColorProperty, caBackgroundFill);
			}
		}
		private void Event_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
		{
			// bhBackground is still null if HighlightOnInteraction became true after the mouse
			// entered; there is nothing to fade then.
			if(HighlightOnInteraction && bhBackground != null)
			{
				bhBackground.BeginAnimation(SolidColorBrush.ColorProperty, caBackgroundEmpty);
			}
		}
		public bool HighlightOnInteraction { get; set; }

        /// <summary>
        /// The data element, page and row arguments are ignored; only the adornment goes to the
        /// handler, and the same holds for remove and clear.
        /// </summary>
        public void ABPDDisplayModifier_Add(Adornments a, DataElement de, int nPageIndex, int nRowIndex)
        {
            dash.ABPDDisplayModifier_Add(a);
        }

        public void ABPDDisplayModifier_Remove(Adornments a, DataElement de, int nPageIndex, int nRowIndex)
        {
            dash.ABPDDisplayModifier_Remove(a);
        }

        public void ABPDDisplayModifier_Clear(DataElement de, int nPageIndex, int nRowIndex)
        {
            dash.ABPDDisplayModifier_Clear();
        }
	}
}
