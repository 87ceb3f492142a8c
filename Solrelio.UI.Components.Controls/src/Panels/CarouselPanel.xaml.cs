/*
 * Lays out its children as a horizontal carousel on a Canvas: one slide sits in the centre, the
 * rest fan out to both sides, and nearer slides are drawn on top. Adding or removing children and
 * resizing rerun CarouselSetup without animation. A left click on a side slide walks the carousel
 * one step at a time through CarouselNext or CarouselPrevious until that slide is centred, each
 * step moving the old centre and then rerunning CarouselSetup with animation. A left click on the
 * centre slide runs SlideClickCommand instead. CurrentSlideIndex and _carouselAnimationFinished
 * are shared by all of these, and the flag keeps steps from overlapping.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Belvodex.MVVM.Core;

namespace Solrelio.UI.Components.Controls.Panels
{
    /// <summary>
    ///     A custom Canvas panel for displaying supplied items in a carousel format.
    /// </summary>
    public partial class CarouselPanel : Canvas
    {
        /// <summary>
        /// CarouselClick waits half of this between steps, 175 ms at the default.
        /// </summary>
        internal static int AnimationDurationMillis = 350;

        internal static readonly IEasingFunction AnimationEasingFunction = null;

        public static readonly DependencyProperty SlideWidthProperty =
            DependencyProperty.Register("SlideWidth", typeof(double), typeof(CarouselPanel),
                new FrameworkPropertyMetadata(800.0));

        public static readonly DependencyProperty SlideClickCommandProperty =
            DependencyProperty.Register("SlideClickCommand", typeof(ICommand), typeof(CarouselPanel),
                new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Set only in OnRenderSizeChanged; before the first size change both are 0, so a layout
        /// then uses zero width and gives slides zero height.
        /// </summary>
        private double _carouselWidth, _carouselHeight;

        /// <summary>
        /// Child index of the slide that was centred when the running step began.
        /// </summary>
        private int _lastCurrentSlideIndex = 1;

        /// <summary>
        /// False after a children or size change so slides jump into place; CarouselClick sets it,
        /// and it stays set until the next such change.
        /// </summary>
        private bool _isAnimateTranslations = false;
        /// <summary>
        /// Cleared when a step starts and set at the end of CarouselSetup; while it is false,
        /// CarouselNext and CarouselPrevious return without moving anything.
        /// </summary>
        private bool _carouselAnimationFinished = true;

        /// <summary>
        /// Counts the clicks that start a rotation, so an earlier rotation stops once a later
        /// click starts its own.
        /// </summary>
        private int _clickVersion;


        public CarouselPanel()
        {
            InitializeComponent();
        }

        #region Properties

        public double SlideWidth
        {
            get => (double) GetValue(SlideWidthProperty);
            set => SetValue(SlideWidthProperty, value);
        }

        public ICommand SlideClickCommand
        {
            get => (ICommand) GetValue(SlideClickCommandProperty);
            set => SetValue(SlideClickCommandProperty, value);
        }

        /// <summary>
        /// Counts steps rather than naming a child: the centred child is (Count -
        /// CurrentSlideIndex) % Count, so the start value 1 with five children centres child 4.
        /// </summary>
        public int CurrentSlideIndex { get; private set; } = 1;

        private Collection<FrameworkElement> RealChildren { get; } = new Collection<FrameworkElement>();

        #endregion

        protected override async void OnVisualChildrenChanged(DependencyObject visualAdded,
            DependencyObject visualRemoved)
        {
            base.OnVisualChildrenChanged(visualAdded, visualRemoved);

            // Moving the MouseUp subscription with the child stops removed slides from triggering
            // rotations.
            if (visualRemoved is FrameworkElement frameworkElement)
            {
                frameworkElement.MouseUp -= FrameworkElement_MouseUp;
            }

            if (visualAdded is FrameworkElement element)
            {
                element.MouseUp += FrameworkElement_MouseUp;
            }

            RealChildren.Clear();

            foreach (var child in Children)
            {
                if (child is FrameworkElement fe)
                {
                    RealChildren.Add(fe);
                }
            }

            _isAnimateTranslations = false;
            
            await CarouselSetup().ConfigureAwait(true);
        }

        private async void FrameworkElement_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (sender is FrameworkElement fe && e.ChangedButton == MouseButton.Left)
            {
                await CarouselClick(fe).ConfigureAwait(true);
            }
        }

        protected override async void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);

            _isAnimateTranslations = false;
            
            _carouselWidth = sizeInfo.NewSize.Width;
            _carouselHeight = sizeInfo.NewSize.Height;

            await CarouselSetup().ConfigureAwait(true);
        }

        private async Task CarouselSetup()
        {
            // Fewer than two children get no layout, which also keeps the modulo below from
            // dividing by zero; the step flag is not reset on this path.
            if (RealChildren.Count < 2)
            {
                return;
            }

            var actualWidth = _carouselWidth;
            var slideHeight = _carouselHeight;

            // The outer gap is this divided by the slides on each side, so offset 0 lands at Left
            // 0 and offset Count - 1 at the right edge minus one slide width.
            var initialLeft = (actualWidth / 2) - (SlideWidth / 2);

            var halfPanels = (int) Math.Floor(RealChildren.Count / 2.0);
            var expandGap = initialLeft / halfPanels;

            // Removed children may leave the index past the last slide; it counts steps modulo
            // the slide count, so it is brought back into range.
            CurrentSlideIndex %= RealChildren.Count;

            var slideIndex = CurrentSlideIndex;
            var leftPosValues = new double[RealChildren.Count];
            
            for (var i = 0; i < RealChildren.Count; i++)
            {
                var child = GetChildElement(slideIndex);

                if (child == null)
                {
                    return; // Safety check
                }

                child.Width = SlideWidth;
                child.Height = slideHeight;

                // This is 0 for the centred child and counts up after it, wrapping round; values
                // above halfPanels fold to negatives, then everything shifts by halfPanels. With 5
                // children, width W, slide width S, gap g and CurrentSlideIndex 1: child 4 gets
                // offset 2 and Left (W - S) / 2, child 0 gets 3 and W - S - g, child 1 gets 4 and
                // W - S, child 2 gets 0 and 0, and child 3 gets 1 and g.
                var reAssocIndex = (slideIndex + CurrentSlideIndex) % RealChildren.Count;
                var indexOffset = reAssocIndex;
                
                if (reAssocIndex > halfPanels)
                {
                    indexOffset = reAssocIndex - RealChildren.Count;
                }
                indexOffset = indexOffset + halfPanels;

                if (indexOffset < halfPanels)
                {
                    leftPosValues[slideIndex] = indexOffset * expandGap;
                }
                else if (indexOffset > halfPanels)
                {   
                    leftPosValues[slideIndex] = actualWidth - SlideWidth - ((RealChildren.Count - indexOffset - 1) * expandGap);
                }
                else
                {
                    leftPosValues[slideIndex] = initialLeft;
                }

                slideIndex = (slideIndex + 1) % RealChildren.Count;
            }

            if (!_isAnimateTranslations)
            {
                for (var i = 0; i < RealChildren.Count; i++)
                {
                    SetLeft(GetChildElement(i), leftPosValues[i]);
                }
            }
            else
            {
                var animationDuration = TimeSpan.FromMilliseconds(AnimationDurationMillis);

                var translationStoryboard = new Storyboard();

                for (var i = 0; i < RealChildren.Count; i++)
                {
                    var target = GetChildElement(i);
                    var newLeftPosition = leftPosValues[i];

                    // Only a target is given, so each slide animates from where it currently is.
                    var animation = new DoubleAnimation(newLeftPosition, animationDuration, FillBehavior.Stop)
                    {
                        EasingFunction = AnimationEasingFunction
                    };
                    Storyboard.SetTarget(animation, target);
                    Storyboard.SetTargetProperty(animation, new PropertyPath("(Canvas.Left)"));

                    // Each child adds its own handler to the shared storyboard, so one Completed
                    // event pins every slide.
                    translationStoryboard.Completed += (sender, args) =>
                    {
                        //This value is set here to force complete the animation on stop (this nulls the fill behavior)
                        SetLeft(target, newLeftPosition);
                    };

                    translationStoryboard.Children.Add(animation);
                }

                await translationStoryboard.BeginAsync();
            }

            CarouselSetZIndex();

            _carouselAnimationFinished = true;
            
            UpdateCursorAssignments();
        }

        /// <summary>
        /// Each child gets Count minus its distance from the centre, with the ring folded as in
        /// CarouselSetup: with five children the centre gets 5, its neighbours 4 and the outer two
        /// 3.
        /// </summary>
        private void CarouselSetZIndex()
        {
            for (var i = 0; i < RealChildren.Count; i++)
            {
                var reAssocIndex = (i + CurrentSlideIndex) % RealChildren.Count;
                var indexOffset = reAssocIndex;

                if (reAssocIndex > RealChildren.Count / 2)
                {
                    indexOffset = reAssocIndex - RealChildren.Count;
                }

                var zIndex = RealChildren.Count - Math.Abs(indexOffset);

                Panel.SetZIndex(GetChildElement(i), zIndex);
            }
        }

        /// <summary>
        /// One step that centres the child before the current centre: the old centre slides on top
        /// to one slide width right of the incoming slide, then CarouselSetup animates everything
        /// into place.
        /// </summary>
        private async Task CarouselNext()
        {
            var mid = (int) Math.Floor(RealChildren.Count / 2.0);

            if (_carouselAnimationFinished)
            {
                _carouselAnimationFinished = false;

                _lastCurrentSlideIndex = (RealChildren.Count - CurrentSlideIndex) % RealChildren.Count;

                CurrentSlideIndex = Mod(CurrentSlideIndex + 1, RealChildren.Count);

                var currentSlideElement = GetChildElement(_lastCurrentSlideIndex);
                var opposingSlideElement = GetChildElement(Mod(_lastCurrentSlideIndex + mid, RealChildren.Count));
                // Despite the name, this is the child that becomes the centre.
                var previousSlideElement = GetChildElement(Mod(_lastCurrentSlideIndex - 1, RealChildren.Count));

                Panel.SetZIndex(opposingSlideElement, 0);
                Panel.SetZIndex(currentSlideElement, 10);
                Panel.SetZIndex(previousSlideElement, 9);

                await currentSlideElement.AnimateSetLeftAsync(GetLeft(previousSlideElement) + SlideWidth,
                    AnimationDurationMillis, _isAnimateTranslations).ConfigureAwait(true);

                Panel.SetZIndex(previousSlideElement, 11);

                await CarouselSetup().ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Mirror of CarouselNext: the index drops by one, the child after the old centre becomes
        /// the centre, and the old centre moves one slide width left of it.
        /// </summary>
        private async Task CarouselPrevious()
        {
            var mid = (int) Math.Floor(RealChildren.Count / 2.0);

            if (_carouselAnimationFinished)
            {
                _carouselAnimationFinished = false;

                _lastCurrentSlideIndex = (RealChildren.Count - CurrentSlideIndex) % RealChildren.Count;

                CurrentSlideIndex = Mod(CurrentSlideIndex - 1, RealChildren.Count);

                var currentSlideElement = GetChildElement(_lastCurrentSlideIndex);
                var opposingSlideElement = GetChildElement(Mod(_lastCurrentSlideIndex + mid, RealChildren.Count));
                var previousSlideElement = GetChildElement(Mod(_lastCurrentSlideIndex + 1, RealChildren.Count));

                Panel.SetZIndex(currentSlideElement, 10);
                Panel.SetZIndex(opposingSlideElement, 8);
                Panel.SetZIndex(previousSlideElement, 9);

                await currentSlideElement.AnimateSetLeftAsync(GetLeft(previousSlideElement) - SlideWidth,
                    AnimationDurationMillis, _isAnimateTranslations).ConfigureAwait(true);

                Panel.SetZIndex(previousSlideElement, 11);

                await CarouselSetup().ConfigureAwait(true);
            }
        }

        private async Task CarouselClick(FrameworkElement slideElement)
        {
            // The CurrentSlideIndex that would centre the clicked child: with 5 children, clicking
            // child 3 gives 2.
            var clickedSlideIndex = (RealChildren.Count - RealChildren.IndexOf(slideElement)) % RealChildren.Count;
            var currentSlideElement = GetChildElement((RealChildren.Count - CurrentSlideIndex) % RealChildren.Count);

            // A slide at or right of the centre is reached by CarouselPrevious steps, which move
            // the centre to higher child indexes; a slide to its left is reached by CarouselNext.
            var prevOrNext = GetLeft(currentSlideElement) <= GetLeft(slideElement);
            var isFirstRun = true;

            if (CurrentSlideIndex == clickedSlideIndex)
            {
                if (currentSlideElement is ContentPresenter contentPresenter)
                {
                    if (SlideClickCommand?.CanExecute(contentPresenter.Content) == true)
                    {
                        SlideClickCommand.Execute(contentPresenter.Content);
                    }
                }
            }
            else
            {
                _isAnimateTranslations = true;
                // A newer click bumps the version, so an earlier loop exits at its next check.
                var clickVersion = ++_clickVersion;

                while (CurrentSlideIndex != clickedSlideIndex && clickVersion == _clickVersion)
                {
                    if (!isFirstRun)
                    {
                        // Also paces retries when a step returned early because the previous one
                        // was still animating.
                        await Task.Delay(AnimationDurationMillis / 2).ConfigureAwait(true);
                    }

                    if (prevOrNext)
                    {
                        await CarouselPrevious().ConfigureAwait(true);
                    }
                    else
                    {
                        await CarouselNext().ConfigureAwait(true);
                    }

                    isFirstRun = false;
                }

                UpdateCursorAssignments();
            }
        }


        // Helper function to fetch the FrameworkElement for a given index in the RealChildren collection.
        protected FrameworkElement GetChildElement(int index)
        {
            //Special case, optimisation to allow for negative index returns
            if (index < 0)
            {
                // Wraps only once: -1 maps to the last child, while anything below -Count stays
                // negative.
                index = RealChildren.Count + index;
            }

            if (RealChildren.Count == 0 || index >= RealChildren.Count)
            {
                return null;
            }

            return Children[index] as FrameworkElement;
        }

        /// <summary>
        /// The hand cursor marks the centre slide, the only one whose click runs the command.
        /// </summary>
        private void UpdateCursorAssignments()
        {
            foreach (var child in Children)
            {
                if (child is FrameworkElement fe)
                {
                    fe.Cursor = Cursors.Arrow;
                }
            }

            var scrollPos = (RealChildren.Count - CurrentSlideIndex) % RealChildren.Count;

            if (GetChildElement(scrollPos) is FrameworkElement centreSlide)
            {
                centreSlide.Cursor = Cursors.Hand;
            }
        }

        /// <summary>
        /// Non-negative remainder: Mod(-1, 5) is (-1 % 5 + 5) % 5 = 4, where -1 % 5 alone is -1.
        /// </summary>
        private static int Mod(int x, int n)
        {
            return (x % n + n) % n;
        }
    }
}
