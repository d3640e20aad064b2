// Stand-in for the Microsoft Surface SDK (namespace Microsoft.Surface.Presentation), a device platform
// that no registry serves. With no Surface table here, the mouse stands in for contacts: the left
// button is a finger, the right button a tag.
using System;
using System.Windows;
using System.Windows.Input;

namespace Microsoft.Surface.Presentation
{
    /// <summary>
    /// A contact on the table: here, the mouse button that was pressed.
    /// </summary>
    public class Contact
    {
        internal Contact(MouseButton p_eButton)
        {
            Button = p_eButton;
        }

        internal MouseButton Button { get; private set; }

        public bool IsFingerRecognized
        {
            get { return Button == MouseButton.Left; }
        }

        public bool IsTagRecognized
        {
            get { return Button == MouseButton.Right; }
        }

        public Point GetPosition(IInputElement p_oRelativeTo)
        {
            return Mouse.GetPosition(p_oRelativeTo);
        }
    }

    public delegate void ContactEventHandler(object sender, ContactEventArgs e);

    public class ContactEventArgs : RoutedEventArgs
    {
        public ContactEventArgs(RoutedEvent p_oRoutedEvent, Contact p_oContact)
            : base(p_oRoutedEvent)
        {
            Contact = p_oContact;
        }

        public Contact Contact { get; private set; }

        protected override void InvokeEventHandler(Delegate p_oHandler, object p_oTarget)
        {
            ((ContactEventHandler)p_oHandler)(p_oTarget, this);
        }
    }

    public static class Contacts
    {
        public static readonly RoutedEvent ContactDownEvent = EventManager.RegisterRoutedEvent("ContactDown",
                                                                                             RoutingStrategy.Bubble,
                                                                                             typeof(ContactEventHandler),
                                                                                             typeof(Contacts));

        public static void AddContactDownHandler(UIElement p_oElement, ContactEventHandler p_oHandler)
        {
            p_oElement.AddHandler(ContactDownEvent, p_oHandler);
        }
    }
}
