/*
 * Provides a WrapPanel version of the form section panel, whose items flow and wrap. It has the
 * same mouse highlight, the same adornment forwarding to a display adornments handler, and the
 * same cascading Unwind. It has no orientation setting and no section indicator line.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Collections.Generic;

using BelneLia.BatchPlus.Types;

namespace BelneLia.BatchPlus.Operations.UserInterface
{
    internal class ABPDSpatialLayoutPanelFreeFlow : WrapPanel, ABPDDisplayModifier, ABPDUnwinder
    {
        private string sName;
        private string sSectionType;
        /// <summary>
        /// Created in the constructor and set to null during Unwind, so adornment calls must not
        /// arrive after tear-down.
        /// </summary>
        private ABPDDisplayAdornamentsServiceHandler dash;

        public SchemeNode SchemeNode { get; set; }

        // Construction
        //
        public ABPDSpatialLayoutPanelFreeFlow(SchemeNode snArg, string sSectionTypeArg, string sNameArg)
        {
            SchemeNode = snArg;
            sName = sNameArg;
            sSectionType = sSectionTypeArg;

            MouseEnter += new System.Windows.Input.MouseEventHandler(Event_MouseEnter);
            MouseLeave += new System.Windows.Input.MouseEventHandler(Event_MouseLeave);
            
            dash = new ABPDDisplayAdornamentsServiceHandler(this, this);
        }

        ~ABPDSpatialLayoutPanelFreeFlow()
        {
        }

        /// <summary>
        /// Detaches from a WrapPanel parent, then gathers unwinder siblings and its own children,
        /// clears the scheme node's links, and unwinds everything gathered last, after this panel
        /// is gone from its parent.
        /// </summary>
        public void Unwind()
        {
            List<ABPDUnwinder> lsUnwind = new List<ABPDUnwinder>();

            WrapPanel w;
            Panel p = this.Parent as Panel;
            // Since this class is itself a WrapPanel, a free-flow parent also matches; under a
            // stack panel parent nothing is removed or gathered.
            if (p is WrapPanel)
            {
                w = p as WrapPanel;
                w.Children.Remove(this);
                foreach (UIElement uie in w.Children)
                    if (uie is ABPDUnwinder)
                        lsUnwind.Add(uie as ABPDUnwinder);
            }

            // Children are captured before Clear empties the collection, so each can still be
            // unwound afterwards.
            foreach(UIElement uie in this.Children)
                if (uie is ABPDUnwinder)
                    lsUnwind.Add(uie as ABPDUnwinder);
            this.Children.Clear();
            if (SchemeNode != null)
            {
                // Control is reset only when it refers to this panel; the other node links are
                // always cleared.
                if (SchemeNode.Control == this) SchemeNode.Control = null;
                SchemeNode.DataEGO = null;
                SchemeNode.DataElement = null;
                SchemeNode.Owner = null;
            }
            SchemeNode = null;

            dash = null;

            // Each gathered element runs its own Unwind, which may in turn reach further siblings
            // and children.
            foreach (ABPDUnwinder uw in lsUnwind)
                uw.Unwind();
        }
        /// <summary>
        /// The animations are shared statics, like the stack panel's; each panel fades its own
        /// bhBackground.
        /// </summary>
        private static ColorAnimation caBackgroundFill = new ColorAnimation(Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF),
            Color.FromArgb(0xFF, 0xF0, 0xF8, 0xFF), new Duration(TimeSpan.FromMilliseconds(1)), FillBehavior.HoldEnd);
        /// <summary>
        /// Shared by all instances and used with HoldEnd, so the fade leaves the brush white after
        /// 1500 ms.
        /// </summary>
        private static ColorAnimation caBackgroundEmpty = new ColorAnimation(Color.FromArgb(0xFF, 0xF0, 0xF8, 0xFF),
            Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF), new Duration(TimeSpan.FromMilliseconds(1500)), FillBehavior.HoldEnd);
        private Brush bhBackground = null;

        private void Event_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (HighlightOnInteraction)
            {
                // Each highlighted entry gets a new brush, which a later mouse-leave fades.
                bhBackground = new SolidColorBrush(Brushes.White.Color);
                Background = bhBackground;
                bhBackground.BeginAnimation(SolidColorBrush.ColorProperty, caBackgroundFill);
            }
        }
        private void Event_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Nothing to fade when no mouse-enter with highlighting came first.
            if (HighlightOnInteraction && bhBackground != null)
            {
                bhBackground.BeginAnimation(SolidColorBrush.ColorProperty, caBackgroundEmpty);
            }
        }
        public bool HighlightOnInteraction { get; set; }

        /// <summary>
        /// Only the adornment is passed on; the data element, page and row arguments are ignored.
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
