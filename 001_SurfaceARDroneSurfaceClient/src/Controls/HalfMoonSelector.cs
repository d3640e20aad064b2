/*
 * Turns a horizontal finger swipe into a choice between a left side and a right side. A finger
 * ContactDown starts an Affine2DManipulationProcessor limited to X translation. Each manipulation
 * resets m_dTravel to zero, each delta adds its X component, and crossing plus or minus 100 sets
 * IsRigthSelected. The property's change callback then raises the LeftSelected or RightSelected
 * bubbling routed event and executes the matching command. Because the callback fires on any
 * change of IsRigthSelected, setting it from code or a binding has the same effect as a swipe.
 */
using System.Windows;
using System.Windows.Input;
using Microsoft.Surface.Presentation;
using Microsoft.Surface.Presentation.Controls;
using Microsoft.Surface.Presentation.Manipulations;


namespace SurfaceARDrone.SurfaceClient.Controls
{
    public class HalfMoonSelector : SurfaceControl
    {
        public event RoutedEventHandler LeftSelected
        {
            add { AddHandler(LeftSelectedEvent, value); }
            remove { RemoveHandler(LeftSelectedEvent, value); }
        }
        public event RoutedEventHandler RightSelected
        {
            add { AddHandler(RightSelectedEvent, value); }
            remove { RemoveHandler(RightSelectedEvent, value); }
        }

        /// <summary>
        /// True means the right side is selected. It defaults to true, and that default does not
        /// raise RightSelected or run CommandRightSelect, because only changes invoke the callback.
        /// </summary>
        public bool IsRigthSelected
        {
            get { return (bool)GetValue(IsRigthSelectedProperty); }
            set { SetValue(IsRigthSelectedProperty, value); }
        }
        /// <summary>
        /// Executed with a null parameter, after LeftSelected has been raised, whenever
        /// IsRigthSelected turns false.
        /// </summary>
        public ICommand CommandLeftSelect
        {
            get { return (ICommand)GetValue(CommandLeftSelectProperty); }
            set { SetValue(CommandLeftSelectProperty, value); }
        }
        /// <summary>
        /// Executed with a null parameter, after RightSelected has been raised, whenever
        /// IsRigthSelected turns true.
        /// </summary>
        public ICommand CommandRightSelect
        {
            get { return (ICommand)GetValue(CommandRightSelectProperty); }
            set { SetValue(CommandRightSelectProperty, value); }
        }

        public static readonly RoutedEvent LeftSelectedEvent = EventManager.RegisterRoutedEvent("LeftSelected",
                                                                                               RoutingStrategy.Bubble,
                                                                                               typeof(RoutedEventHandler),
                                                                                               typeof(HalfMoonSelector));

        public static readonly RoutedEvent RightSelectedEvent = EventManager.RegisterRoutedEvent("RightSelected",
                                                                                               RoutingStrategy.Bubble,
                                                                                               typeof(RoutedEventHandler),
                                                                                               typeof(HalfMoonSelector));

        public static readonly DependencyProperty IsRigthSelectedProperty = DependencyProperty.Register("IsRigthSelected",
                                                                                                      typeof(bool),
                                                                                                      typeof(HalfMoonSelector),
                                                                                                      new UIPropertyMetadata(true, OnIsRigthSelectedChanged));


        public static readonly DependencyProperty CommandLeftSelectProperty = DependencyProperty.Register("CommandLeftSelect",
                                                                                                      typeof(ICommand),
                                                                                                      typeof(HalfMoonSelector),
                                                                                                      new UIPropertyMetadata(null));

        public static readonly DependencyProperty CommandRightSelectProperty = DependencyProperty.Register("CommandRightSelect",
                                                                                                      typeof(ICommand),
                                                                                                      typeof(HalfMoonSelector),
                                                                                                      new UIPropertyMetadata(null));



        /// <summary>
        /// Net horizontal distance of the current manipulation; it is reset in
        /// Affine2DManipulationStarted and compared against plus or minus 100 in
        /// Affine2DManipulationDelta.
        /// </summary>
        private double m_dTravel;
        private Affine2DManipulationProcessor m_oProcessor;

        static HalfMoonSelector()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(HalfMoonSelector), new FrameworkPropertyMetadata(typeof(HalfMoonSelector)));
        }

        public HalfMoonSelector()
        {
            m_oProcessor = new Affine2DManipulationProcessor(Affine2DManipulations.TranslateX, this);
            m_oProcessor.Affine2DManipulationDelta += new System.EventHandler<Affine2DOperationDeltaEventArgs>(Affine2DManipulationDelta);
            m_oProcessor.Affine2DManipulationStarted += new System.EventHandler<Affine2DOperationStartedEventArgs>(Affine2DManipulationStarted);
            ContactDown += new ContactEventHandler(HalfMoonSelectorContactDown);
        }

        /// <summary>
        /// Called only when the value really changes, so a drag that keeps going past 100 selects
        /// right once instead of re-raising on every delta. The routed event is raised before the
        /// command runs.
        /// </summary>
        protected virtual void OnIsRigthSelectedChanged(bool p_bOld, bool p_bNew)
        {
            if (p_bNew)
            {
                RaiseRightSelected();

                if (CommandRightSelect != null)
                    CommandRightSelect.Execute(null);
            }
            else if (!p_bNew)
            {
                RaiseLeftSelected();

                if (CommandLeftSelect != null)
                    CommandLeftSelect.Execute(null);
            }

        }

        private void Affine2DManipulationDelta(object sender, Affine2DOperationDeltaEventArgs e)
        {
            // Travel is not reset after a switch within the same drag. For example, deltas of +60
            // and +50 reach 110 and select right; the finger then has to move back by more than
            // 210 to get below -100 and select left.
            m_dTravel += e.Delta.X;

            // Exactly 100 or -100 changes nothing; the threshold must be exceeded.
            if (m_dTravel > 100)
                IsRigthSelected = true;
            else if (m_dTravel < -100)
                IsRigthSelected = false;
        }

        private void Affine2DManipulationStarted(object sender, Affine2DOperationStartedEventArgs e)
        {
            m_dTravel = 0;
        }

        private void HalfMoonSelectorContactDown(object sender, ContactEventArgs e)
        {
            // Only finger contacts start a track; any other kind of contact is ignored.
            if (e.Contact.IsFingerRecognized)
                m_oProcessor.BeginTrack(e.Contact);
        }

        private void RaiseLeftSelected()
        {
            // Raised on the control itself, so the control is the source and handlers further up
            // the tree receive the event by bubbling.
            RoutedEventArgs l_evNewEventArgs = new RoutedEventArgs(HalfMoonSelector.LeftSelectedEvent);
            RaiseEvent(l_evNewEventArgs);
        }

        private void RaiseRightSelected()
        {
            RoutedEventArgs l_evNewEventArgs = new RoutedEventArgs(HalfMoonSelector.RightSelectedEvent);
            RaiseEvent(l_evNewEventArgs);
        }

        private static void OnIsRigthSelectedChanged(DependencyObject p_oItem, DependencyPropertyChangedEventArgs p_oArgs)
        {
            (p_oItem as HalfMoonSelector).OnIsRigthSelectedChanged((bool)p_oArgs.OldValue, (bool)p_oArgs.NewValue);
        }
    }
}
