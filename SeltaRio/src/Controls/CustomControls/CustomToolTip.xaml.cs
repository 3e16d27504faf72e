using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace SeltaRio.Controls.CustomControls
{
    /// <summary>
    /// Interaction logic for CustomToolTip.xaml
    /// </summary>
    public partial class CustomToolTip : UserControl
    {
        /// <summary>
        /// The text in the tooltip
        /// </summary>
        public string ToolTipText
        {
            get { return (string)GetValue(ToolTipTextProperty); }
            set { SetValue(ToolTipTextProperty, value); }
        }

        /// <summary>
        /// The direction the tooltip should open. The tool tip
        /// orientation will automatically change if the direction
        /// chosen will make the tool tip go off screen
        /// </summary>
        public Utility.Enums.ToolTipPlacement ToolTipDirection
        {
            get { return (Utility.Enums.ToolTipPlacement)GetValue(ToolTipDirectionProperty); }
            set { SetValue(ToolTipDirectionProperty, value); }
        }

        /// <summary>
        /// The width of the tooltip panel
        /// </summary>
        public float ToolTipWidth
        {
            get { return (float)GetValue(ToolTipWidthProperty); }
            set { SetValue(ToolTipWidthProperty, value); }
        }

        /// <summary>
        /// The width and height of the tooltip icon
        /// </summary>
        public float IconSize
        {
            get { return (float)GetValue(IconSizeProperty); }
            set { SetValue(IconSizeProperty, value); }
        }

        // constants
        private float _pointHeight = 9f;

        // interaction
        private PlacementMode PlacementDirection;
        /// <summary>
        /// Loaded can fire again when the control is re-added to the visual tree, so this flag
        /// keeps setup to a single run. An empty-text exit leaves it false, so the text is checked
        /// again on the next load.
        /// </summary>
        private bool _loaded = false;
        /// <summary>
        /// Elapsed runs on a thread-pool thread, so both timer handlers hand every popup change to
        /// AppRunner.BeginInvoke.
        /// </summary>
        private System.Timers.Timer _openTimer;
        private System.Timers.Timer _closeTimer;

        // icon location information
        private double _iconHorizontalOffset;
        private double _iconVerticalOffset;

        /// <summary>
        /// Constructor
        /// </summary>
        public CustomToolTip()
        {
            InitializeComponent();

            // set popup open timer
            _openTimer = new System.Timers.Timer();
            _openTimer.Elapsed += new System.Timers.ElapsedEventHandler(Timer_Open);
            _openTimer.Interval = 500;

            // set popup close timer
            _closeTimer = new System.Timers.Timer();
            _closeTimer.Elapsed += new System.Timers.ElapsedEventHandler(Timer_Closed);
            _closeTimer.Interval = 200;

            this.Loaded += (s, e) =>
            {
                if (!_loaded)
                {
                    // hide the control if there is no text field specified
                    if (string.IsNullOrWhiteSpace(this.ToolTipText))
                    {
                        // Hidden rather than Collapsed, so the control still takes its layout
                        // space.
                        RootGrid.Visibility = Visibility.Hidden;
                        return;
                    }

                    // allow multiple types of text in the tool tip
                    Utility.ControlExtensions.AddTextWithLinks(this.ToolTipTb, this.ToolTipText);

                    // obtain the placement direction and placement mode
                    this.PlacementDirection = Utility.Enums.ToolTipPlacementHelper.Convert(this.ToolTipDirection);

                    // set parameters
                    this.ToolTipTextContainer.Width = this.ToolTipWidth;
                    this.ToolTipIcon.Height = this.IconSize;
                    this.ToolTipIcon.Width = this.IconSize;

                    // hide tooltip point elements
                    ResetToolTipPoint();

                    // obtain offset amounts
                    this._iconHorizontalOffset = this.IconSize / 2;
                    this._iconVerticalOffset = this.IconSize / 2;

                    // set as loaded
                    this._loaded = true;
                }
            };
        }

        #region Events

        /// <summary>
        /// How to handle closing the tooltip for the icon and the popup
        /// </summary>
        private void ToolTip_MouseLeave(object sender, MouseEventArgs e)
        {
            // The icon and the popup both use this handler. Leaving the icon starts the 200ms
            // countdown, and entering the popup stops it in ToolTip_MouseEnter, so the user can
            // move onto the bubble.
            if (this.ToolTip.IsOpen)
            {
                // give the user 200ms (default) to position their mouse over the popup before closing it
                _closeTimer.Stop();
                _closeTimer.Start();
            }
            // A hover shorter than 500ms never opens the tool tip.
            _openTimer.Stop();
        }

        /// <summary>
        /// How to handle opening the tooltip for the icon and keeping the popup open
        /// while the mouse is over it
        /// </summary>
        private void ToolTip_MouseEnter(object sender, MouseEventArgs e)
        {
            // wait 0.5 seconds (default) until actually showing the tool tip
            if (!this.ToolTip.IsOpen)
            {
                // Stop before Start restarts the full countdown instead of continuing a partial
                // one.
                _openTimer.Stop();
                _openTimer.Start();
            }

            // stop close timer if popup starts opening
            _closeTimer.Stop();
        }

        /// <summary>
        /// Function to open the tool tip after a delay
        /// </summary>
        private void Timer_Open(object sender, System.Timers.ElapsedEventArgs e)
        {
            // stop the timer so it doesn't keep firing after closing
            this._openTimer.Stop();
            // Timers auto-reset by default, so the Stop above keeps this from firing every 500ms
            // while open.
            AppRunner.BeginInvoke(() =>
            {
                // Starts each open from the configured direction, so a flip made during the
                // previous open is not carried over.
                this.ToolTip.Placement = this.PlacementDirection;

                // set up tooltip point
                UpdateToolTipPoint(this.ToolTip.Placement);

                // Opening raises ToolTip_Opened, which may change Placement once sizes are known.
                this.ToolTip.IsOpen = true;
            });
        }

        /// <summary>
        /// Function to close the tool tip after a delay
        /// </summary>
        private void Timer_Closed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // close tooltip
            AppRunner.BeginInvoke(() =>
            {
                this.ToolTip.IsOpen = false;

                // stop close timer
                this._closeTimer.Stop();
            });
        }

        /// <summary>
        /// Used to clear tooltips if clicking anything on the outside (ie: popup closes on external click)
        /// </summary>
        private void ToolTip_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Marks clicks inside the popup as handled so they do not reach handlers further up
            // the route.
            e.Handled = true;
        }

        /// <summary>
        /// Event that fires after popup opens. This is used to adjust the popup location
        /// after the actual height and width can be obtained
        /// </summary>
        private void ToolTip_Opened(object sender, EventArgs e)
        {
            // Runs after the popup is laid out, so ActualWidth and ActualHeight are valid here.
            var placement = this.ToolTip.Placement;

            // calculate the height or width of the point depending on popup direction
            float horPointHeight = (placement == PlacementMode.Left || placement == PlacementMode.Right) ? this._pointHeight : 0f;
            float verPointHeight = (placement == PlacementMode.Top || placement == PlacementMode.Bottom) ? this._pointHeight : 0f;

            // get the amount to shift the popup so it doesn't overlap the icon
            // (offset is 0 without the +/- of the point width or height)
            double horPopupOffset = (this.ToolTipContainer.ActualWidth - horPointHeight) / 2;
            double verPopupOffset = (this.ToolTipContainer.ActualHeight - verPointHeight) / 2;

            // flip tool tip direction if it goes off-screen
            var toolTipLocation = this.ToolTipContainer.PointToScreen(new Point(0, 0));
            // Compares the top-left screen corners of popup and icon. Left and Right may switch to
            // each other or to Top; Top and Bottom only swap with each other.
            var iconLocation = this.ToolTipIcon.PointToScreen(new Point(0, 0));
            if (placement == PlacementMode.Left)
            {
                if (toolTipLocation.X > iconLocation.X)
                {
                    this.ToolTip.Placement = PlacementMode.Right;
                }
                else if (toolTipLocation.Y < (iconLocation.Y - verPopupOffset + this._iconVerticalOffset))
                {
                    this.ToolTip.Placement = PlacementMode.Top;
                }
            }
            else if (placement == PlacementMode.Right)
            {
                if (toolTipLocation.X < iconLocation.X)
                {
                    this.ToolTip.Placement = PlacementMode.Left;
                }
                else if (toolTipLocation.Y < (iconLocation.Y - verPopupOffset + this._iconVerticalOffset))
                {
                    this.ToolTip.Placement = PlacementMode.Top;
                }
            }
            else if (placement == PlacementMode.Top)
            {
                if (toolTipLocation.Y > iconLocation.Y)
                {
                    this.ToolTip.Placement = PlacementMode.Bottom;
                }
            }
            else if (placement == PlacementMode.Bottom)
            {
                if (toolTipLocation.Y < iconLocation.Y)
                {
                    this.ToolTip.Placement = PlacementMode.Top;
                }
            }

            // set placement to most recent value
            placement = this.ToolTip.Placement;

            // update point
            UpdateToolTipPoint(placement);

            // center the popup on the icon
            this.ToolTip.HorizontalOffset = (placement == PlacementMode.Top || placement == PlacementMode.Bottom) ?
                -(horPopupOffset - this._iconHorizontalOffset) : 0;
            // Only the axis across the placement direction gets an offset; the other is reset to
            // 0.
            this.ToolTip.VerticalOffset = (placement == PlacementMode.Left || placement == PlacementMode.Right) ?
                -(verPopupOffset - this._iconVerticalOffset) : 0;
        }

        #endregion

        #region Functions

        /// <summary>
        /// Updates the tooltip point position
        /// </summary>
        /// <param name="placement">The placement of the tooltip</param>
        private void UpdateToolTipPoint(PlacementMode placement)
        {
            // Each point faces the icon, so placement Bottom shows TopPoint and placement Top
            // shows BottomPoint.
            LeftPoint.Visibility = (placement == PlacementMode.Left) ? Visibility.Visible : Visibility.Collapsed;
            RightPoint.Visibility = (placement == PlacementMode.Right) ? Visibility.Visible : Visibility.Collapsed;
            TopPoint.Visibility = (placement == PlacementMode.Bottom) ? Visibility.Visible : Visibility.Collapsed;
            BottomPoint.Visibility = (placement == PlacementMode.Top) ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Resets tooltip point to hide point segments
        /// </summary>
        private void ResetToolTipPoint()
        {
            // Hidden until the first open, then UpdateToolTipPoint collapses the unused points.
            LeftPoint.Visibility = Visibility.Hidden;
            RightPoint.Visibility = Visibility.Hidden;
            TopPoint.Visibility = Visibility.Hidden;
            BottomPoint.Visibility = Visibility.Hidden;
        }

        #endregion

        #region Dependency Properties

        /// <summary>
        /// Text in tooltip
        /// </summary>
        public static readonly DependencyProperty ToolTipTextProperty =
            DependencyProperty.Register(
                "ToolTipText",
                typeof(string),
                typeof(CustomToolTip),
                new PropertyMetadata("")
            );

        /// <summary>
        /// Direction of tooltip
        /// </summary>
        public static readonly DependencyProperty ToolTipDirectionProperty =
            DependencyProperty.Register(
                "ToolTipDirection",
                typeof(Utility.Enums.ToolTipPlacement),
                typeof(CustomToolTip),
                new PropertyMetadata(Utility.Enums.ToolTipPlacement.Top)
            );

        /// <summary>
        /// Width of tooltip
        /// </summary>
        public static readonly DependencyProperty ToolTipWidthProperty =
            DependencyProperty.Register(
                "ToolTipWidth",
                typeof(float),
                typeof(CustomToolTip),
                new PropertyMetadata(150f)
            );

        /// <summary>
        /// Width/height of icon
        /// </summary>
        public static readonly DependencyProperty IconSizeProperty =
            DependencyProperty.Register(
                "IconSize",
                typeof(float),
                typeof(CustomToolTip),
                new PropertyMetadata(21f)
            );

        #endregion
    }
}
