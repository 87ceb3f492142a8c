/*
 * Loading spinner made of ten elements, C0 to C9. When the control is loaded they are placed on a
 * circle, and a render-priority dispatcher timer moves a fading opacity ramp around them every 75
 * ms. Becoming visible starts the timer and sets the wait cursor for the whole application;
 * becoming hidden or unloading stops the timer and clears the cursor.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Solrelio.UI.Components.Controls.Indicators
{
    public partial class LoadingIndicator : UserControl
    {
        /// <summary>
        /// Radius of the circle in canvas units; the centre is at (21, 19).
        /// </summary>
        private const double DOT_OFFSET = 19;
        
        private double _startOpacity;

        private readonly DispatcherTimer _animationTimer;

        private readonly UIElement[] _indicatorParts;

        public LoadingIndicator()
        {
            InitializeComponent();

            // A random start in [0, 1), rounded to two decimals, gives each instance its own
            // phase.
            _startOpacity = Math.Round(new Random().NextDouble(), 2, MidpointRounding.ToEven);

            _indicatorParts = new UIElement[] { C0, C1, C2, C3, C4, C5, C6, C7, C8, C9 };

            _animationTimer = new DispatcherTimer(DispatcherPriority.Render, Dispatcher)
            {
                Interval = new TimeSpan(0, 0, 0, 0, 75)
            };
        }

        private void Start()
        {
            Mouse.OverrideCursor = Cursors.Wait;

            // Stop detaches this handler again, so a Start followed by a Stop leaves no handler
            // attached.
            _animationTimer.Tick += HandleAnimationTick;

            _animationTimer.Start();
        }

        private void Stop()
        {
            _animationTimer.Stop();

            Mouse.OverrideCursor = null;

            _animationTimer.Tick -= HandleAnimationTick;
        }

        /// <summary>
        /// Each part gets 0.1 less opacity than the part before it, wrapping back to 1.0 once the
        /// value drops below 0.1. Because the start rises by 0.1 per tick, part i takes the opacity
        /// that part i-1 had on the previous tick, so the pattern moves from C0 toward C9.
        /// </summary>
        private void HandleAnimationTick(object sender, EventArgs e)
        {
            var opacity = _startOpacity;

            foreach (var part in _indicatorParts)
            {
                part.Opacity = opacity;

                opacity -= 0.1;

                if (opacity < 0.1)
                {
                    opacity = 1.0;
                }
            }

            _startOpacity += 0.1;

            if (_startOpacity > 1.0)
            {
                _startOpacity = 0.1;
            }
        }

        private void HandleLoaded(object sender, RoutedEventArgs e) => StartPositionsMap(Math.PI);

        private void StartPositionsMap(double offset)
        {
            // With ten parts the step is -36 degrees. The offset of PI passed by HandleLoaded puts
            // C0 at Left 21, Top 0 (top centre), and the next parts follow clockwise on screen,
            // with C1 near (32.2, 3.6).
            var step = -2 * Math.PI / _indicatorParts.Length;

            var posOffset = 0.0;

            foreach (var ellipse in _indicatorParts)
            {
                SetPosition(ellipse, offset, posOffset, step);

                ++posOffset;
            }
        }

        private static void SetPosition(DependencyObject ellipse, double offset, double posOffset, double step)
        {
            ellipse.SetValue(Canvas.LeftProperty, 21.0 + Math.Sin(offset + posOffset * (step)) * DOT_OFFSET);
            ellipse.SetValue(Canvas.TopProperty, DOT_OFFSET + Math.Cos(offset + posOffset * (step)) * DOT_OFFSET);
        }

        private void HandleUnloaded(object sender, RoutedEventArgs e) => Stop();

        private void HandleVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                Start();
            }
            else
            {
                Stop();
            }
        }
    }
}
