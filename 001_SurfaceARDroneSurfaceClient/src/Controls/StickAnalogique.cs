namespace SurfaceARDrone.SurfaceClient.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    using Microsoft.Surface.Presentation;
    using Microsoft.Surface.Presentation.Controls;
    using Microsoft.Surface.Presentation.Manipulations;

    /// <summary>
    /// PART_ctlStick is looked up in OnApplyTemplate and positioned on a Canvas. The contact
    /// handler is attached to the whole control.
    /// </summary>
    [TemplatePart(Name = "PART_ctlTouchZone", Type = typeof(FrameworkElement))]
    [TemplatePart(Name = "PART_ctlStick", Type = typeof(FrameworkElement))]
    public class StickAnalogique : SurfaceControl
    {
        /// <summary>
        ///  Event de changement de l'axe X
        /// </summary>
        public static readonly RoutedEvent ValueXChangeEvent = EventManager.RegisterRoutedEvent(
            "ValueXChange",
            RoutingStrategy.Bubble,
            typeof(RoutedEventHandler),
            typeof(StickAnalogique));

        /// <summary>
        ///  Event de changement de l'axe Y
        /// </summary>
        public static readonly RoutedEvent ValueYChangeEvent = EventManager.RegisterRoutedEvent(
            "ValueYChange",
            RoutingStrategy.Bubble,
            typeof(RoutedEventHandler),
            typeof(StickAnalogique));

        /// <summary>
        /// Boolean de si le controle est presse
        /// </summary>
        public static readonly DependencyProperty IsPressedProperty = DependencyProperty.Register(
            "IsPressed", typeof(bool), typeof(StickAnalogique), new UIPropertyMetadata(false));

        /// <summary>
        /// Sensibilite de l'axe X et Y
        /// </summary>
        public static readonly DependencyProperty SensibilityProperty = DependencyProperty.Register(
            "Sensibility", typeof(double), typeof(StickAnalogique), new UIPropertyMetadata(1.0));

        /// <summary>
        /// Double de la difference de position entre le centre et le doigt
        /// </summary>
        public static readonly DependencyProperty ValueXProperty = DependencyProperty.Register(
            "ValueX", typeof(double), typeof(StickAnalogique), new UIPropertyMetadata(0.0, OnValueXChanged, CoerceValueX));

        /// <summary>
        /// Double de la difference de position entre le centre et le doigt
        /// </summary>
        public static readonly DependencyProperty ValueYProperty = DependencyProperty.Register(
            "ValueY", typeof(double), typeof(StickAnalogique), new UIPropertyMetadata(0.0, OnValueYChanged, CoerceValueY));

        private FrameworkElement m_oPartStick;

        /// <summary>
        /// Gestion des positions du doigt
        /// </summary>
        private Affine2DManipulationProcessor m_oTracker;

        /// <summary>
        ///  Event de changement de l'axe X
        /// </summary>
        public event RoutedEventHandler ValueXChange
        {
            add
            {
                this.AddHandler(ValueXChangeEvent, value);
            }

            remove
            {
                this.RemoveHandler(ValueXChangeEvent, value);
            }
        }

        /// <summary>
        ///  Event de changement de l'axe Y
        /// </summary>
        public event RoutedEventHandler ValueYChange
        {
            add
            {
                this.AddHandler(ValueYChangeEvent, value);
            }

            remove
            {
                this.RemoveHandler(ValueYChangeEvent, value);
            }
        }

        /// <summary>
        /// Boolean de si le controle est presse
        /// </summary>
        public bool IsPressed
        {
            get
            {
                return (bool)GetValue(IsPressedProperty);
            }

            protected set
            {
                this.SetValue(IsPressedProperty, value);
            }
        }

        /// <summary>
        /// Sensibilite de l'axe X et Y
        /// </summary>
        public double Sensibility
        {
            get
            {
                return (double)GetValue(SensibilityProperty);
            }

            set
            {
                this.SetValue(SensibilityProperty, value);
            }
        }

        /// <summary>
        /// Valeur de l'axe X
        /// </summary>
        public double ValueX
        {
            get
            {
                return (double)GetValue(ValueXProperty);
            }

            set
            {
                this.SetValue(ValueXProperty, value);
            }
        }

        /// <summary>
        /// Valeur de l'axe Y
        /// </summary>
        public double ValueY
        {
            get
            {
                return (double)GetValue(ValueYProperty);
            }

            set
            {
                this.SetValue(ValueYProperty, value);
            }
        }

        /// <summary>
        /// Constructeur statique
        /// </summary>
        static StickAnalogique()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(StickAnalogique), new FrameworkPropertyMetadata(typeof(StickAnalogique)));
        }

        /// <summary>
        /// Constructeur
        /// </summary>
        public StickAnalogique()
        {
            // Init stick
            this.IsPressed = false;

            // Only X/Y translation is tracked. Completed recentres the stick.
            this.m_oTracker = new Affine2DManipulationProcessor(Affine2DManipulations.TranslateX | Affine2DManipulations.TranslateY, this);
            this.m_oTracker.Affine2DManipulationCompleted += this.Tracker_Affine2DManipulationCompleted;
            this.m_oTracker.Affine2DManipulationDelta += this.Tracker_Affine2DManipulationDelta;
        }

        /// <summary>
        /// Gere l'event du contact avec le control
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Data du toucher</param>
        private void TouchZone_ContactDown(object sender, ContactEventArgs e)
        {
            // While a finger is already tracked, further contacts are ignored, and so are contacts
            // not recognised as fingers.
            if (this.IsPressed || !e.Contact.IsFingerRecognized)
            {
                return;
            }

            Point position = e.Contact.GetPosition(this);

            // The start value is the offset from the centre as a fraction of the half-size, times
            // Sensibility. For example, width 200 and a touch at x = 150 give 50 / 100 = 0.5 ×
            // Sensibility. Coercion then clamps it to ±Sensibility.
            this.ValueX = this.GetPourcentagePixelX(position.X - (this.ActualWidth / 2)) * Sensibility;
            this.ValueY = this.GetPourcentagePixelY(position.Y - (this.ActualHeight / 2)) * Sensibility;

            this.m_oTracker.BeginTrack(e.Contact);

            // Set only after tracking starts, so a contact that returns early leaves the stick
            // free.
            this.IsPressed = true;
        }

        /// <summary>
        /// Gere l'event delacher du manipulateur
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Data du toucher</param>
        private void Tracker_Affine2DManipulationCompleted(object sender, Affine2DOperationCompletedEventArgs e)
        {
            // Releasing recentres the stick. Each coerced change fires ValueXChange/ValueYChange.
            this.ValueX = 0;
            this.ValueY = 0;
            this.IsPressed = false;
        }

        /// <summary>
        /// Gere le mouvement du manipulateur
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Data deplacement</param>
        private void Tracker_Affine2DManipulationDelta(object sender, Affine2DOperationDeltaEventArgs e)
        {
            // A delta is applied on an axis only while the manipulation origin is within the
            // control's bounds on that axis. Outside, that axis keeps its last value.
            if (!(e.ManipulationOrigin.X < 0) && !(e.ManipulationOrigin.X > this.ActualWidth))
            {
                this.ValueX = this.ValueX + (this.GetPourcentagePixelX(e.Delta.X) * Sensibility);
            }

            if (!(e.ManipulationOrigin.Y < 0) && !(e.ManipulationOrigin.Y > this.ActualHeight))
            {
                this.ValueY = this.ValueY + (this.GetPourcentagePixelY(e.Delta.Y) * Sensibility);
            }
        }

        /// <summary>
        /// Notification de la fin de creation du template
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Set Template Part
            this.m_oPartStick = (FrameworkElement)Template.FindName("PART_ctlStick", this);

            Contacts.AddContactDownHandler(this, this.TouchZone_ContactDown);
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo p_oSizeInfo)
        {
            base.OnRenderSizeChanged(p_oSizeInfo);

            // Knob placement scales with half the size, so a resize must re-place it.
            this.RefreshPosition();
        }

        /// <summary>
        /// Conssommation de l'event du control
        /// </summary>
        /// <param name="p_dOldValue">ancienne valeur de ValueX</param>
        /// <param name="p_dNewValue">nouvelle valeur de ValueX</param>
        protected virtual void OnValueXChanged(double p_dOldValue, double p_dNewValue)
        {
            this.RefreshPosition();
            // Raised after the knob moves. The args carry no value, so handlers read
            // ValueX/ValueY.
            this.RaiseValueXChange();
        }

        /// <summary>
        /// Conssommation de l'event du control
        /// </summary>
        /// <param name="p_dOldValue">ancienne valeur de ValueY</param>
        /// <param name="p_dNewValue">nouvelle valeur de ValueY</param>
        protected virtual void OnValueYChanged(double p_dOldValue, double p_dNewValue)
        {
            this.RefreshPosition();
            this.RaiseValueYChange();
        }

        private double GetPourcentagePixelX(double p_dPixels)
        {
            // Percentage of the half-width as a fraction. The ×100 and /100 cancel, so 50 px on
            // width 200 gives 0.5. A zero width gives infinity or NaN, and coercion turns these
            // into ±Sensibility or 0.
            return (p_dPixels * 100 / (this.ActualWidth / 2)) / 100;
        }

        private double GetPourcentagePixelY(double p_dPixels)
        {
            return (p_dPixels * 100 / (this.ActualHeight / 2)) / 100;
        }

        /// <summary>
        /// Leve l'event de positionnement de l axe X
        /// </summary>
        private void RaiseValueXChange()
        {
            RoutedEventArgs args = new RoutedEventArgs(ValueXChangeEvent);

            this.RaiseEvent(args);
        }

        /// <summary>
        /// Leve l'event de positionnement de l axe Y
        /// </summary>
        private void RaiseValueYChange()
        {
            RoutedEventArgs args = new RoutedEventArgs(ValueYChangeEvent);

            this.RaiseEvent(args);
        }

        /// <summary>
        /// Maps ValueX/ValueY back to the -1..1 range and keeps the knob inside the ellipse: x is
        /// capped by |cos θ| and y by |sin θ|, where θ is the angle from the horizontal. For
        /// example, (1, 1) gives θ = 45°, so the knob sits at about (0.707, 0.707), not in the
        /// corner. The result is then scaled from -1..1 to 0..2 × half-size.
        /// </summary>
        private void RefreshPosition()
        {
            double x = 0;
            double y = 0;
            double valueX = this.ValueX;
            double valueY = this.ValueY;

            // Before the template is applied there is no knob to place; OnRenderSizeChanged places
            // it later.
            if (this.m_oPartStick == null)
            {
                return;
            }

            double demiLargeur = this.ActualWidth / 2;
            double demiHauteur = this.ActualHeight / 2;

            // Sensibility must be non-zero here. Dividing by it removes the scale that was added
            // when the value was computed.
            valueX /= Sensibility;
            valueY /= Sensibility;

            Vector vecteurReference = new Vector(valueX, valueY);
            // A zero vector gives 0/0 = NaN, which is replaced by 0. Math.Sign then yields 0, so
            // the knob sits at the centre. Acos returns 0..π, so sin is never negative, and the y
            // direction comes only from Math.Sign(valueY).
            double angleAvecHorizontale = Math.Acos(vecteurReference.X / vecteurReference.Length);

            if (double.IsNaN(angleAvecHorizontale))
            {
                angleAvecHorizontale = 0;
            }

            x = Math.Min(Math.Abs(valueX), Math.Abs(Math.Cos(angleAvecHorizontale))) * Math.Sign(valueX);
            y = Math.Min(Math.Abs(valueY), Math.Abs(Math.Sin(angleAvecHorizontale))) * Math.Sign(valueY);

            Canvas.SetLeft(this.m_oPartStick, (x * demiLargeur) + demiLargeur);
            // The computed point becomes the knob's left and top edge, with no offset for the
            // knob's own size.
            Canvas.SetTop(this.m_oPartStick, (y * demiHauteur) + demiHauteur);
        }

        /// <summary>
        /// Change l'etat de ValueX si besoin
        /// </summary>
        /// <param name="p_oItem">DependencyObject</param>
        /// <param name="p_oBaseValue">DependencyProperty</param>
        /// <returns>Value coerced</returns>
        private static object CoerceValueX(DependencyObject p_oItem, object p_oBaseValue)
        {
            double itemContent = (double)p_oBaseValue;

            StickAnalogique stick = p_oItem as StickAnalogique;

            // Clamps to [-Sensibility, Sensibility] and turns NaN into 0. This assumes Sensibility
            // is positive.
            if (double.IsNaN(itemContent))
            {
                itemContent = 0;
            }
            else if (itemContent > stick.Sensibility)
            {
                itemContent = stick.Sensibility;
            }
            else if (itemContent < stick.Sensibility * -1)
            {
                itemContent = stick.Sensibility * -1;
            }

            return itemContent;
        }

        /// <summary>
        /// Change l'etat de ValueY si besoin
        /// </summary>
        /// <param name="p_oItem">DependencyObject</param>
        /// <param name="p_oBaseValue">DependencyProperty</param>
        /// <returns>Value coerced</returns>
        private static object CoerceValueY(DependencyObject p_oItem, object p_oBaseValue)
        {
            double itemContent = (double)p_oBaseValue;

            StickAnalogique stick = p_oItem as StickAnalogique;

            if (double.IsNaN(itemContent))
            {
                itemContent = 0;
            }

            if (itemContent > stick.Sensibility)
            {
                itemContent = stick.Sensibility;
            }
            else if (itemContent < stick.Sensibility * -1)
            {
                itemContent = stick.Sensibility * -1;
            }

            return itemContent;
        }

        /// <summary>
        /// Gere l'event de changement de position de l'axe X
        /// </summary>
        /// <param name="p_oItem">DependencyObject</param>
        /// <param name="p_oArgs"> DependencyPropertyChangedEventArgs</param>
        private static void OnValueXChanged(DependencyObject p_oItem, DependencyPropertyChangedEventArgs p_oArgs)
        {
            (p_oItem as StickAnalogique).OnValueXChanged((double)p_oArgs.OldValue, (double)p_oArgs.NewValue);
        }

        /// <summary>
        /// Gere l'event de changement de position de l'axe Y
        /// </summary>
        /// <param name="p_oItem">DependencyObject</param>
        /// <param name="p_oArgs"> DependencyPropertyChangedEventArgs</param>
        private static void OnValueYChanged(DependencyObject p_oItem, DependencyPropertyChangedEventArgs p_oArgs)
        {
            (p_oItem as StickAnalogique).OnValueYChanged((double)p_oArgs.OldValue, (double)p_oArgs.NewValue);
        }
    }
}
