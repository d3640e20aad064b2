// Stand-in for the Microsoft Surface SDK's controls (namespace Microsoft.Surface.Presentation.Controls),
// a device platform that no registry serves. A mouse press on a SurfaceControl raises ContactDown.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Microsoft.Surface.Presentation.Controls
{
    public class SurfaceControl : Control
    {
        public event ContactEventHandler ContactDown
        {
            add { AddHandler(Contacts.ContactDownEvent, value); }
            remove { RemoveHandler(Contacts.ContactDownEvent, value); }
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);

            // Left is a finger and right a tag; the other buttons make no contact.
            if (e.ChangedButton == MouseButton.Left || e.ChangedButton == MouseButton.Right)
                RaiseEvent(new ContactEventArgs(Contacts.ContactDownEvent, new Contact(e.ChangedButton)));
        }
    }

    public class SurfaceButton : Button
    {
    }

    public class SurfaceWindow : Window
    {
    }
}
