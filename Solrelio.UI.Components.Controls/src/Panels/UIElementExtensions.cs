/*
 * Moves an element's Canvas.Left to a target, either at once or through a one-animation storyboard
 * that is awaited until it completes; the carousel's step methods use it to slide the old centre
 * slide.
 */
namespace Solrelio.UI.Components.Controls.Panels
{
    using System;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;

    internal static class UIElementExtensions
    {
        public static async Task AnimateSetLeftAsync(this UIElement target, double newLeft, int durationMillis = 350,
            bool animate = true)
        {
            // Canvas.GetLeft is NaN for an element whose Left was never set, so a target built
            // from it is NaN and the element stays put.
            if (double.IsNaN(newLeft))
            {
                return;
            }

            // With animate false the element jumps and the task completes at once.
            if (!animate)
            {
                Canvas.SetLeft(target, newLeft);
                return;
            }
            
            var storyboard = new Storyboard();

            var animationDuration = TimeSpan.FromMilliseconds(durationMillis);
            var animation = new DoubleAnimation(newLeft, animationDuration, FillBehavior.Stop)
            {
                EasingFunction = CarouselPanel.AnimationEasingFunction
            };
            Storyboard.SetTarget(animation, target);
            Storyboard.SetTargetProperty(animation, new PropertyPath("(Canvas.Left)"));

                storyboard.Completed += (sender, args) =>
                {
                    //This value is set here to force complete the animation on stop (this nulls the fill behavior)
                    Canvas.SetLeft(target, newLeft);
                };
                storyboard.Children.Add(animation);
            
            await storyboard.BeginAsync();
        }
    }
}
