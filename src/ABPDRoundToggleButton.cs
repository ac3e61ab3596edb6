/*
 * Implements a round two-state button whose only visual and logical child is an
 * ABPDRoundedButtonDecorator, with the displayed content switched between CanvasOne and CanvasTwo.
 * Left-button down captures the mouse and shows the pressed look. Moving while captured updates
 * that look by whether the pointer is inside. Release inside the bounds toggles the content and
 * raises a bubbling Click routed event.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;

namespace BelneLia.BatchPlus.Operations.UserInterface
{
    internal class ABPDRoundToggleButton : Control
    {
        /// <summary>
        /// Registered once in the static constructor as a bubbling event, so handlers on ancestors
        /// also see clicks.
        /// </summary>
        public static readonly RoutedEvent ClickEvent;
        static ABPDRoundToggleButton()
        {
            // Register the Click event.
            //
            ClickEvent = EventManager.RegisterRoutedEvent("Click",
                                RoutingStrategy.Bubble,
                                typeof(RoutedEventHandler),
                                typeof(ABPDRoundToggleButton));
        }

        public Canvas CanvasOne { get; set; }
        public Canvas CanvasTwo { get; set; }
        /// <summary>
        /// False while CanvasOne is shown and true while CanvasTwo is shown; only Toggle keeps the
        /// two in step.
        /// </summary>
        public bool ToggleState { get; set; }

        private ABPDRoundedButtonDecorator rbd = new ABPDRoundedButtonDecorator();

        public ABPDRoundToggleButton()
        {
            // Runs before any object initializer, so CanvasOne is still null here and the
            // decorator starts empty until Child is set or Toggle runs.
            Child = CanvasOne;
            AddVisualChild(rbd);
            AddLogicalChild(rbd);
        }

        public UIElement Child
        {
            set { rbd.Child = value; }
            get { return rbd.Child; }
        }
        public bool IsPressed
        {
            set { rbd.IsPressed = value; }
            get { return rbd.IsPressed; }
        }
        public event RoutedEventHandler Click
        {
            add { AddHandler(ClickEvent, value); }
            remove { RemoveHandler(ClickEvent, value); }
        }
        /// <summary>
        /// The count of 1 and GetVisualChild must agree: index 0 returns the decorator and any
        /// index above 0 throws.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get
            {
                // Always has one child: the RoundedButtonDecorator
                //
                return 1;
            }
        }

        protected override Visual GetVisualChild(int index)
        {
            // Return RoundedButtonDecorator as the one child
            //
            if (index > 0)
                throw new ArgumentOutOfRangeException("index");

            return rbd;
        }

        /// <summary>
        /// This control adds nothing around the decorator, so its desired size is exactly the
        /// decorator's.
        /// </summary>
        protected override Size MeasureOverride(Size sizeAvailable)
        {
            // Have the RoundedButtonDecorator decide its own size
            //
            rbd.Measure(sizeAvailable);
            return rbd.DesiredSize;
        }

        /// <summary>
        /// The decorator is given the full arranged rectangle from the origin.
        /// </summary>
        protected override Size ArrangeOverride(Size sizeArrange)
        {
            // Size the RoundedButtonDecorator to the whole button
            //
            rbd.Arrange(new Rect(new Point(0, 0), sizeArrange));
            return sizeArrange;
        }

        /// <summary>
        /// While captured, the pressed look follows the pointer: dragging out releases it, and
        /// dragging back in presses it again.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs args)
        {
            base.OnMouseMove(args);

            if (IsMouseCaptured)
                IsPressed = IsMouseReallyOver;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs mbea)
        {
            base.OnMouseLeftButtonDown(mbea);
            // Capturing makes the matching button-up arrive here even if the pointer has left the
            // control.
            CaptureMouse();
            IsPressed = true;
            mbea.Handled = true;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs mbea)
        {
            base.OnMouseLeftButtonUp(mbea);

            // A click counts only when this control still holds the capture and the pointer is
            // inside; either way the capture and pressed look are released.
            if (IsMouseCaptured)
            {
                if (IsMouseReallyOver)
                    OnClick();

                Mouse.Capture(null);
                IsPressed = false;
                mbea.Handled = true;
            }
        }
        /// <summary>
        /// Bounds test in local coordinates, with the right and bottom edges excluded: for a width
        /// of 40, X = 39.9 is inside and X = 40 is outside.
        /// </summary>
        private bool IsMouseReallyOver
        {
            get
            {
                Point ptMouse = Mouse.GetPosition(this);
                return ptMouse.X >= 0 && ptMouse.X < this.ActualWidth &&
                        ptMouse.Y >= 0 && ptMouse.Y < this.ActualHeight;
            }
        }

        public void Toggle()
        {
            if (ToggleState)
            {
                Child = CanvasOne;
                ToggleState = false;
            }
            else
            {
                Child = CanvasTwo;
                ToggleState = true;
            }
        }

        /// <summary>
        /// Toggle runs before the event is raised, so Click handlers already see the new
        /// ToggleState and content.
        /// </summary>
        protected virtual void OnClick()
        {
            Toggle();

            RoutedEventArgs argsEvent = new RoutedEventArgs();
            argsEvent.RoutedEvent = ClickEvent;
            argsEvent.Source = this;
            RaiseEvent(argsEvent);
        }
    }
}
