// Stand-in for the Microsoft Surface SDK's manipulations (namespace
// Microsoft.Surface.Presentation.Manipulations), a device platform that no registry serves. A tracked
// contact follows the mouse across its window while its button is held. A finger lifts when the button
// is released; a tag stays on the table where it is let go, until the next press of its button lifts it.
using System;
using System.Windows;
using System.Windows.Input;

namespace Microsoft.Surface.Presentation.Manipulations
{
    [Flags]
    public enum Affine2DManipulations
    {
        TranslateX = 1,
        TranslateY = 2
    }

    public class Affine2DOperationStartedEventArgs : EventArgs
    {
        internal Affine2DOperationStartedEventArgs(Point p_oOrigin)
        {
            ManipulationOrigin = p_oOrigin;
        }

        /// <summary>
        /// Where the contact is, relative to the processor's container.
        /// </summary>
        public Point ManipulationOrigin { get; private set; }
    }

    public class Affine2DOperationDeltaEventArgs : EventArgs
    {
        internal Affine2DOperationDeltaEventArgs(Point p_oOrigin, Vector p_oDelta)
        {
            ManipulationOrigin = p_oOrigin;
            Delta = p_oDelta;
        }

        public Point ManipulationOrigin { get; private set; }

        /// <summary>
        /// The move since the last delta, on the processor's axes only.
        /// </summary>
        public Vector Delta { get; private set; }
    }

    public class Affine2DOperationCompletedEventArgs : EventArgs
    {
    }

    public class Affine2DManipulationProcessor
    {
        private readonly Affine2DManipulations m_eManipulations;
        private readonly UIElement m_oContainer;
        private Window m_oWindow;
        private Contact m_oContact;
        private Point m_oLastPosition;

        public Affine2DManipulationProcessor(Affine2DManipulations p_eManipulations, UIElement p_oContainer)
        {
            m_eManipulations = p_eManipulations;
            m_oContainer = p_oContainer;
        }

        public event EventHandler<Affine2DOperationStartedEventArgs> Affine2DManipulationStarted;
        public event EventHandler<Affine2DOperationDeltaEventArgs> Affine2DManipulationDelta;
        public event EventHandler<Affine2DOperationCompletedEventArgs> Affine2DManipulationCompleted;

        public void BeginTrack(Contact p_oContact)
        {
            // There is one mouse, so a contact that is already tracked joins the running manipulation.
            if (m_oContact != null)
                return;

            m_oWindow = Window.GetWindow(m_oContainer);
            if (m_oWindow == null)
                return;

            m_oContact = p_oContact;
            m_oLastPosition = p_oContact.GetPosition(m_oContainer);
            m_oWindow.PreviewMouseMove += WindowPreviewMouseMove;
            m_oWindow.PreviewMouseUp += WindowPreviewMouseUp;
            // The window's elements still get the mouse, and a release outside the window still arrives.
            Mouse.Capture(m_oWindow, CaptureMode.SubTree);

            if (Affine2DManipulationStarted != null)
                Affine2DManipulationStarted(this, new Affine2DOperationStartedEventArgs(m_oLastPosition));
        }

        public void CompleteManipulation()
        {
            if (m_oContact == null)
                return;

            m_oContact = null;
            StopFollowing();
            m_oWindow.PreviewMouseDown -= WindowPreviewMouseDown;

            if (Affine2DManipulationCompleted != null)
                Affine2DManipulationCompleted(this, new Affine2DOperationCompletedEventArgs());
        }

        private void WindowPreviewMouseMove(object sender, MouseEventArgs e)
        {
            Point l_oPosition = e.GetPosition(m_oContainer);
            Vector l_oDelta = l_oPosition - m_oLastPosition;
            m_oLastPosition = l_oPosition;

            if ((m_eManipulations & Affine2DManipulations.TranslateX) == 0)
                l_oDelta.X = 0;
            if ((m_eManipulations & Affine2DManipulations.TranslateY) == 0)
                l_oDelta.Y = 0;

            if (Affine2DManipulationDelta != null)
                Affine2DManipulationDelta(this, new Affine2DOperationDeltaEventArgs(l_oPosition, l_oDelta));
        }

        private void WindowPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != m_oContact.Button)
                return;

            if (!m_oContact.IsTagRecognized)
            {
                CompleteManipulation();
                return;
            }

            // The tag lies where it was let go: it no longer moves, and the mouse is free for fingers.
            StopFollowing();
            m_oWindow.PreviewMouseDown += WindowPreviewMouseDown;
        }

        private void StopFollowing()
        {
            m_oWindow.PreviewMouseMove -= WindowPreviewMouseMove;
            m_oWindow.PreviewMouseUp -= WindowPreviewMouseUp;
            if (Mouse.Captured == m_oWindow)
                Mouse.Capture(null);
        }

        private void WindowPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != m_oContact.Button)
                return;

            // The press lifts the lying tag and makes no new contact.
            e.Handled = true;
            CompleteManipulation();
        }
    }
}
