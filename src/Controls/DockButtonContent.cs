using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using WpfDock.Classes;
using WpfDock.Properties;

namespace WpfDock.Controls
{
    /// <summary>
    /// A button of the dock. A skin's Style becomes its template, in which ${Name} binds to its
    /// property Name; App.xaml holds the default one.
    /// </summary>
    public class DockButtonContent : Control
    {
        /// <summary>
        /// How long the margin animation takes for each unit of the distance it covers.
        /// </summary>
        private const double MillisecondsPerUnit = 20;

        #region Dependency Properties

        public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(IconDescription), typeof(DockButtonContent), new FrameworkPropertyMetadata(null, IconChanged));
        public static readonly DependencyProperty ImageProperty = DependencyProperty.Register("Image", typeof(ImageSource), typeof(DockButtonContent));
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(DockButtonContent));
        public static readonly DependencyProperty TargetProperty = DependencyProperty.Register("Target", typeof(string), typeof(DockButtonContent));

        #endregion

        #region Events

        /// <summary>
        /// Raised when the button is clicked.
        /// </summary>
        public event MouseButtonEventHandler Clicked;

        /// <summary>
        /// Raised when a drag of the button is over, whether it was cancelled or not.
        /// </summary>
        public event EventHandler<DragMouseEventArgs> DragFinished;

        #endregion

        private MouseHelper mouseHelper;

        public DockButtonContent()
        {
            Margin = Settings.Default.SourceMargin;

            mouseHelper = new MouseHelper(this);
            mouseHelper.Clicked += (sender, e) => { if (Clicked != null) Clicked(this, e); };
            // Keyboard focus lets Escape reach the button while it is dragged.
            mouseHelper.DragStarted += (sender, e) => Focus();
            mouseHelper.DragFinished += (sender, e) => { if (DragFinished != null) DragFinished(this, new DragMouseEventArgs(e, mouseHelper.IsDragCancelled)); };
        }

        #region Properties

        public IconDescription Icon
        {
            get { return (IconDescription)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        /// <summary>
        /// The image of Icon, for templates to show.
        /// </summary>
        public ImageSource Image
        {
            get { return (ImageSource)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public string Target
        {
            get { return (string)GetValue(TargetProperty); }
            set { SetValue(TargetProperty, value); }
        }

        #endregion

        #region Methods

        private static void IconChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            IconDescription icon = (IconDescription)e.NewValue;
            d.SetValue(ImageProperty, new IconToImageSourceConverter().Convert(icon == null ? null : icon.Icon, typeof(ImageSource), null, CultureInfo.InvariantCulture));
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
                mouseHelper.CancelDrag();
            base.OnKeyDown(e);
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            AnimateMargin(Settings.Default.DestinationMargin, FillBehavior.HoldEnd);
        }

        /// <summary>
        /// The way back ends on the margin the button holds, Settings.SourceMargin.
        /// </summary>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            AnimateMargin(Settings.Default.SourceMargin, FillBehavior.Stop);
        }

        /// <summary>
        /// Animates the margin from where it stands to the given one, in a time proportional to
        /// the distance between the two.
        /// </summary>
        private void AnimateMargin(Thickness to, FillBehavior fillBehavior)
        {
            Duration duration = TimeSpan.FromMilliseconds(MillisecondsPerUnit * Margin.LeftTopDist(to));
            BeginAnimation(MarginProperty, new ThicknessAnimation(to, duration) { FillBehavior = fillBehavior });
        }

        #endregion
    }
}
