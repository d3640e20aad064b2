/*
 * Works as a one-axis analog stick whose Value runs from -Sensibility to +Sensibility, with 0 at
 * the vertical centre. A finger ContactDown sets Value from where the finger lands relative to the
 * centre and starts an Affine2DManipulationProcessor limited to Y translation. Each delta then
 * adds its distance, scaled to the half height, and completion returns Value to 0. CoerceValue
 * keeps every assignment inside the range, and each actual change moves the PART_ctlStick element
 * and raises the bubbling ValueChange event. The knob is also repositioned whenever the control's
 * render size changes.
 */
using System.Windows;
using System.Windows.Controls;

using Microsoft.Surface.Presentation;
using Microsoft.Surface.Presentation.Controls;
using Microsoft.Surface.Presentation.Manipulations;

namespace SurfaceARDrone.SurfaceClient.Controls
{
    [TemplatePart(Name = "PART_ctlStick", Type = typeof(FrameworkElement))]
    public class LinearStickAnalogique : SurfaceControl
    {
        public event RoutedEventHandler ValueChange
        {
            add { AddHandler(ValueChangeEvent, value); }
            remove { RemoveHandler(ValueChangeEvent, value); }
        }

        /// <summary>
        /// Set while a finger is being tracked, and it blocks further contacts. The setter is
        /// protected, so only this class and its subclasses change it.
        /// </summary>
        public bool IsPressed
        {
            get { return (bool)GetValue(IsPressedProperty); }
            protected set { SetValue(IsPressedProperty, value); }
        }

        /// <summary>
        /// Half-width of the Value range and the scale applied to finger travel; CoerceValue reads
        /// it on every Value assignment.
        /// </summary>
        public double Sensibility
        {
            get { return (double)GetValue(SensibilityProperty); }
            set { SetValue(SensibilityProperty, value); }
        }

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public static readonly RoutedEvent ValueChangeEvent = EventManager.RegisterRoutedEvent("ValueChange",
                                                                                               RoutingStrategy.Bubble,
                                                                                               typeof(RoutedEventHandler),
                                                                                               typeof(LinearStickAnalogique));

        public static readonly DependencyProperty IsPressedProperty = DependencyProperty.Register("IsPressed",
                                                                                                  typeof(bool),
                                                                                                  typeof(LinearStickAnalogique),
                                                                                                  new UIPropertyMetadata(false));

        public static readonly DependencyProperty SensibilityProperty = DependencyProperty.Register("Sensibility",
                                                                                                    typeof(double),
                                                                                                    typeof(LinearStickAnalogique),
                                                                                                    new UIPropertyMetadata(1d));

        /// <summary>
        /// CoerceValue runs before OnValueChanged, so the change handler and RefreshPosition only
        /// ever see a clamped value.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value",
                                                                                              typeof(double),
                                                                                              typeof(LinearStickAnalogique),
                                                                                              new UIPropertyMetadata(0d,
                                                                                                                     OnValueChanged,
                                                                                                                     CoerceValue));

        private FrameworkElement m_oPartStick;
        private Affine2DManipulationProcessor m_oTracker;

        static LinearStickAnalogique()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LinearStickAnalogique),
                                                     new FrameworkPropertyMetadata(typeof(LinearStickAnalogique)));
        }

        public LinearStickAnalogique()
        {
            IsPressed = false;

            m_oTracker = new Affine2DManipulationProcessor(Affine2DManipulations.TranslateY, this);

            m_oTracker.Affine2DManipulationCompleted += new System.EventHandler<Affine2DOperationCompletedEventArgs>(Tracker_Affine2DManipulationCompleted);
            m_oTracker.Affine2DManipulationDelta += new System.EventHandler<Affine2DOperationDeltaEventArgs>(Tracker_Affine2DManipulationDelta);
        }

        //Fonctions gérant le tap
        private void TouchZone_ContactDown(object sender, ContactEventArgs e)
        {
            // A second finger is ignored while the first is tracked, as is any contact that is not
            // a finger.
            if (IsPressed || !e.Contact.IsFingerRecognized)
                return;

            System.Windows.Point l_oPosition = e.Contact.GetPosition(this);

            // Measures distance from the centre in half heights. With ActualHeight 200,
            // Sensibility 1 and a touch at Y 150, (150 - 100) / 100 gives 0.5. A touch above the
            // centre gives a negative Value, since Y grows downward.
            Value = this.GetPourcentagePixel(l_oPosition.Y - this.ActualHeight / 2) * Sensibility;
            m_oTracker.BeginTrack(e.Contact);
            IsPressed = true;
        }

        //Fonctions events de la manipulation tactile
        private void Tracker_Affine2DManipulationCompleted(object sender, Affine2DOperationCompletedEventArgs e)
        {
            // Releasing the stick springs it back to the centre; setting Value to 0 raises
            // ValueChange only if Value was not already 0.
            Value = 0;
            IsPressed = false;
        }

        private void Tracker_Affine2DManipulationDelta(object sender, Affine2DOperationDeltaEventArgs e)
        {
            // Deltas whose manipulation origin has left the control vertically are dropped, so
            // Value stops moving until the finger comes back inside.
            if (e.ManipulationOrigin.Y < 0 || e.ManipulationOrigin.Y > this.ActualHeight)
                return;

             // With ActualHeight 200 and Sensibility 2, a delta of 25 adds 0.25 times 2, which is
             // 0.5. The sum is then clamped by CoerceValue.
             Value = this.Value + (this.GetPourcentagePixel(e.Delta.Y) * Sensibility);
        }
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            m_oPartStick = (FrameworkElement)Template.FindName("PART_ctlStick", this);

            // Registered on the control itself, so a contact anywhere on it, not only on the knob,
            // starts the stick.
            Contacts.AddContactDownHandler(this, TouchZone_ContactDown);
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo p_oSizeInfo)
        {
            base.OnRenderSizeChanged(p_oSizeInfo);

            // Keeps the knob at the same relative place when the half height used by
            // RefreshPosition changes.
            RefreshPosition();
        }

        protected virtual void OnValueChanged(double p_dOldValue, double p_dNewValue)
        {
            RefreshPosition();
            RaiseValueChange();
        }

        //Conversion en pourcentage des pixels
        private double GetPourcentagePixel(double p_dPixels)
        {
            // Returns the pixels divided by half the height; the multiply and divide by 100 cancel
            // out. When ActualHeight is 0 the result is infinite or NaN, which CoerceValue clamps
            // or turns into 0.
            double l_dHeight = ActualHeight / 2;

            return ((p_dPixels * 100) / l_dHeight) / 100;
        }

        private void RaiseValueChange()
        {
            RoutedEventArgs l_evNewEventArgs = new RoutedEventArgs(LinearStickAnalogique.ValueChangeEvent);
            RaiseEvent(l_evNewEventArgs);
        }

        private void RefreshPosition()
        {
            double l_dDelta = 0;
            double l_dHeight = this.ActualHeight / 2;
            double l_dRatio = Value;

            // Before the template is applied there is no knob to place; OnRenderSizeChanged places
            // it later.
            if (m_oPartStick == null)
                return;

            // Maps Value back to the range -1 to 1, and then to a top offset from 0 to the full
            // height. With ActualHeight 200, Sensibility 1 and Value 0.5, the top becomes 100 *
            // 0.5 + 100 = 150; Value 0 gives 100, the centre.
            l_dRatio = l_dRatio / Sensibility;

            l_dDelta = l_dHeight * l_dRatio + l_dHeight;

            // Only Top follows Value; Left is pinned to 0 because the stick moves on one axis.
            Canvas.SetLeft(m_oPartStick, 0);
            Canvas.SetTop(m_oPartStick, l_dDelta);
        }

        private static object CoerceValue(DependencyObject p_oItem, object p_oBaseValue)
        {
            double l_dValue = (double)p_oBaseValue;
            LinearStickAnalogique l_oStick = p_oItem as LinearStickAnalogique;

            // NaN becomes 0 and anything beyond the range is clamped. With Sensibility 1, a
            // request of 1.7 stores 1 and a request of -3 stores -1.
            if (double.IsNaN(l_dValue))
                l_dValue = 0;
            else if (l_dValue > l_oStick.Sensibility)
                l_dValue = l_oStick.Sensibility;
            else if (l_dValue < l_oStick.Sensibility * -1)
                l_dValue = l_oStick.Sensibility * -1;

            return l_dValue;
        }

        private static void OnValueChanged(DependencyObject p_oItem, DependencyPropertyChangedEventArgs p_oArgs)
        {
            (p_oItem as LinearStickAnalogique).OnValueChanged((double)p_oArgs.OldValue, (double)p_oArgs.NewValue);
        }
    }
}
