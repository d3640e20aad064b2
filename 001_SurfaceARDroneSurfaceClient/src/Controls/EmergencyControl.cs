/*
 * Shows a movable panel wherever a recognized Surface tag is placed, and hides it when the
 * manipulation ends. A tag ContactDown starts an Affine2DManipulationProcessor limited to X and Y
 * translation. The Started handler positions the panel at the contact and makes it visible, the
 * Delta handler moves it by each translation step, and Completed collapses it. m_bProcessing stays
 * set from Started to Completed, so another tag cannot start a second track. The Hide button ends
 * the manipulation from code, and the Reset button carries whatever ICommand is in CommandReset.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Surface.Presentation;
using Microsoft.Surface.Presentation.Controls;
using Microsoft.Surface.Presentation.Manipulations;

namespace SurfaceARDrone.SurfaceClient.Controls
{
    [TemplatePart(Name = "PART_grdItem", Type = typeof(Grid))]
    [TemplatePart(Name = "PART_btnReset", Type = typeof(SurfaceButton))]
    [TemplatePart(Name = "PART_btnHide", Type = typeof(SurfaceButton))]
    public class EmergencyControl : SurfaceControl
    {
        public static readonly DependencyProperty CommandResetProperty =
            DependencyProperty.Register("CommandReset", typeof(ICommand), typeof(EmergencyControl),
                                        new UIPropertyMetadata(null, OnCommandResetChanged));

        /// <summary>
        /// True from Affine2DManipulationStarted until Affine2DManipulationCompleted; while it is
        /// set, EmergencyControlContactDown ignores new tags.
        /// </summary>
        private bool m_bProcessing;

        private Grid m_oItem;
        private SurfaceButton m_oButtonReset;
        private SurfaceButton m_oButtonHide;
        private Affine2DManipulationProcessor m_oProcessor;

        public ICommand CommandReset
        {
            get { return (ICommand)GetValue(CommandResetProperty); }
            set { SetValue(CommandResetProperty, value); }
        }

        static EmergencyControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(EmergencyControl), new FrameworkPropertyMetadata(typeof(EmergencyControl)));
        }

        public EmergencyControl()
        {
            m_bProcessing = false;
            m_oButtonReset = null;

            m_oProcessor = new Affine2DManipulationProcessor(Affine2DManipulations.TranslateX | Affine2DManipulations.TranslateY, this);

            m_oProcessor.Affine2DManipulationCompleted += new System.EventHandler<Affine2DOperationCompletedEventArgs>(Affine2DManipulationCompleted);
            m_oProcessor.Affine2DManipulationDelta += new System.EventHandler<Affine2DOperationDeltaEventArgs>(Affine2DManipulationDelta);
            m_oProcessor.Affine2DManipulationStarted += new System.EventHandler<Affine2DOperationStartedEventArgs>(Affine2DManipulationStarted);
        }


        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            m_oItem = (Grid)Template.FindName("PART_grdItem", this);

            m_oButtonHide = (SurfaceButton)Template.FindName("PART_btnHide", this);
            m_oButtonHide.Click += new RoutedEventHandler(ButtonHideClick);

            m_oButtonReset = (SurfaceButton)Template.FindName("PART_btnReset", this);
            // Copies the current command here because OnCommandResetChanged skips the button while
            // it is still null, which is the case before the template is applied.
            m_oButtonReset.Command = CommandReset;

            ContactDown += new ContactEventHandler(EmergencyControlContactDown);
        }

        protected virtual void OnCommandResetChanged(ICommand p_oOld, ICommand p_oNew)
        {
            if (m_oButtonReset != null)
                m_oButtonReset.Command = p_oNew;
        }

        private void Affine2DManipulationCompleted(object sender, Affine2DOperationCompletedEventArgs e)
        {
            m_bProcessing = false;
            m_oItem.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void Affine2DManipulationDelta(object sender, Affine2DOperationDeltaEventArgs e)
        {
            // Left and Top were set in Affine2DManipulationStarted, so adding the delta starts
            // from a defined position rather than from an unset Canvas value.
            System.Windows.Controls.Canvas.SetLeft(m_oItem, System.Windows.Controls.Canvas.GetLeft(m_oItem) + e.Delta.X);
            System.Windows.Controls.Canvas.SetTop(m_oItem, System.Windows.Controls.Canvas.GetTop(m_oItem) + e.Delta.Y);
        }

        private void Affine2DManipulationStarted(object sender, Affine2DOperationStartedEventArgs e)
        {
            m_bProcessing = true;
            // The panel's top-left corner goes 120 units left of the contact and 50 above it; for
            // an origin of (300, 200), Left becomes 180 and Top 150.
            System.Windows.Controls.Canvas.SetLeft(m_oItem, e.ManipulationOrigin.X - 120);
            System.Windows.Controls.Canvas.SetTop(m_oItem, e.ManipulationOrigin.Y - 50);

            m_oItem.Visibility = System.Windows.Visibility.Visible;
        }


        private void ButtonHideClick(object sender, RoutedEventArgs e)
        {
            // Ending the manipulation here leads to Affine2DManipulationCompleted, which collapses
            // the panel and clears m_bProcessing, the same path as lifting the tag.
            m_oProcessor.CompleteManipulation();
        }

        private void EmergencyControlContactDown(object sender, ContactEventArgs e)
        {
            // Only tags start tracking; fingers are ignored, and so is any tag that arrives while
            // a manipulation is already running.
            if (m_bProcessing || !e.Contact.IsTagRecognized)
                return;

            m_oProcessor.BeginTrack(e.Contact);
        }


        private static void OnCommandResetChanged(DependencyObject p_oItem, DependencyPropertyChangedEventArgs p_oArgs)
        {
            (p_oItem as EmergencyControl).OnCommandResetChanged((ICommand)p_oArgs.OldValue, (ICommand)p_oArgs.NewValue);
        }
    }
}
