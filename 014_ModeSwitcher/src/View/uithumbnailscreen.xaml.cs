/*
 * Shows a borderless overlay at a scaled screen rectangle, lets the view model fill its canvas on
 * load, and forwards Enter or an undragged left click to the view model as a point plus the stored
 * app area. A static reference keeps one overlay open: each newly loaded window closes the
 * previous one, and Closing clears the reference. Arrow and Tab key releases move a highlight onto
 * whichever label now has keyboard focus.
 */
using ModeSwitcher.Model;
using ModeSwitcher.Utilities;
using static ModeSwitcher.Utilities.Win32;
using ModeSwitcher.ViewModel;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using Point = System.Windows.Point;

namespace ModeSwitcher.View
{
    /// <summary>
    /// Interaction logic for uithumbnailscreen.xaml
    /// </summary>
    public partial class UIThumbnailScreen : Window
    {
        private DatabaseExternalAppDetails _databaseExternalAppDetails = DatabaseExternalAppDetails.Instance;
        /// <summary>
        /// Gets the windows handle.
        /// </summary>
        public IntPtr Handle
        {
            get
            {
                WindowInteropHelper helper = new WindowInteropHelper(this);
                return helper.Handle;
            }
        }
        /// <summary>
        /// Shared by every instance, so a newly loaded overlay can find and close the one already
        /// open.
        /// </summary>
        private static UIThumbnailScreen openWindow = null;

        private Point _prevPoint, _startPoint;
        private Control _previousElement = null;
        /// <summary>
        /// Kept unscaled and passed unchanged with every open request.
        /// </summary>
        private System.Drawing.Rectangle _selectedAppArea;


        public UIThumbnailScreen(System.Drawing.Rectangle thumbnailarea, System.Drawing.Rectangle selectedapparea)
        {
            InitializeComponent();
            _selectedAppArea = selectedapparea;
            // Only the thumbnail area is scaled, since it sets this window's position and size.
            thumbnailarea = ViewUtility.ApplyScaleFactor(thumbnailarea);
            Top = thumbnailarea.Y;
            Left = thumbnailarea.X;
            this.Width = thumbnailarea.Width;
            this.Height = thumbnailarea.Height;
            // Pins the close button to the right edge: a 400-wide window puts its 30-wide button
            // at Left 370.
            this.DefaultCloseButton.SetValue(Canvas.LeftProperty, this.Width - this.DefaultCloseButton.Width);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (openWindow != null) // To ensure Window is opened only once.
            {
                // Closing the old window runs its Closing handler, which clears openWindow, so the
                // assignment below has to come after this call.
                openWindow.Close();
            }
            openWindow = this; 

            DatabaseDeviceStatus.Instance.ThumbnaiWindowInstance = this;
           
            NativeMethods.SetForegroundWindow(Handle);
            ViewModelThumbnail viewModel = this.DataContext as ViewModelThumbnail;
            if (viewModel != null)
            {
                // Hands over the window, the canvas to fill, the native handle and a Close
                // delegate, so the view model can build the thumbnails and dismiss the overlay
                // itself.
                viewModel._onLoad.Execute(this, this.MainCanvas, Handle, new Action(Close));
            }
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {            
            if (e.Key == Key.Return)
            {
                IInputElement element = Keyboard.FocusedElement;

                // Only labels are treated as selectable entries; focus on any other element
                // ignores Enter.
                if (element.ToString().Contains("System.Windows.Controls.Label"))
                {
                    Control control = element as Label;
                    if (null == control)
                    {
                        return;
                    }
                   
                    Point point = control.TransformToAncestor(this).Transform(new Point(0, 0));
                    // Moves the point 20 units inside the label so it matches a click on it: a
                    // label at (100, 50) yields (120, 70).
                    Point point1 = new Point(point.X + 20, point.Y + 20);
                    ViewModelThumbnail viewModel = this.DataContext as ViewModelThumbnail;
                    if (viewModel != null)
                    {
                        viewModel._openSelectedApp.Execute(point1, _selectedAppArea);
                    }
                }
            }
        }
 
        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
 
            if (e.Key == Key.Tab || e.Key == Key.Down || e.Key == Key.Up || e.Key == Key.Left || e.Key == Key.Right)
            {
                // Clears the last highlight first, so at most one label is coloured at a time.
                if (_previousElement != null)
                {
                    _previousElement.Background = System.Windows.Media.Brushes.Transparent;
                }
                
                // Read on key up, after the key has already moved focus to the new element.
                IInputElement element = Keyboard.FocusedElement;

                if (element.ToString().Contains("System.Windows.Controls.Label"))
                {
                    Control control = element as Label; 

                    if (null == control)
                    {
                        return;
                    }

                    // Set control background when keypress
                    if (System.Windows.SystemParameters.HighContrast)
                    {
                        // Builds a brush from the system HotTrack colour's string form so the
                        // highlight follows the high-contrast theme.
                        control.Background = new System.Windows.Media.BrushConverter().ConvertFrom(SystemColors.HotTrackBrush.Color.ToString()) as System.Windows.Media.Brush;
                    }
                    else
                    {
                        control.Background = System.Windows.Media.Brushes.DodgerBlue;
                    }
                    _previousElement = control;
                }
            }
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Positions are relative to the window, so they compare directly with the release
            // position.
            _startPoint = e.GetPosition(null);
            _prevPoint = _startPoint;
        }

        private void Window_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Launch the app if point is same.
            Point mousePt = e.GetPosition(null);
            // Exact equality means any movement between press and release, even one unit, opens
            // nothing.
            if (mousePt == _startPoint)
            {
                ViewModelThumbnail viewModel = this.DataContext as ViewModelThumbnail;
                if (viewModel != null)
                {
                    viewModel._openSelectedApp.Execute(mousePt, _selectedAppArea);
                }
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (openWindow != null)
                openWindow = null; 
        }
    }
}
