/*
 * Items control that derives a column count and a cell size from its rendered width and
 * MinCellSize, and publishes them through INotifyPropertyChanged for bindings, along with a
 * ColumnCountChanged routed event. The sizes are recomputed in OnRenderSizeChanged. When
 * ShowGridLines is set, each arrange pass adds a DrawingVisual as the last visual child (or
 * removes it when the flag is off), and that visual redraws lines around the occupied cells from
 * the grid's current ColumnCount, CellSize and CellHeightRatio. The VisualChildrenCount and
 * GetVisualChild overrides make that extra child part of the visual tree.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Solrelio.UI.Components.Controls.ListViews
{
    public partial class SquareGrid : ItemsControl, INotifyPropertyChanged
    {
        public static readonly DependencyProperty MinCellSizeProperty = DependencyProperty.Register(nameof(MinCellSize), typeof(int), typeof(SquareGrid), new FrameworkPropertyMetadata(200));

        public static readonly DependencyProperty ShowGridLinesProperty = DependencyProperty.Register(nameof(ShowGridLines), typeof(bool), typeof(SquareGrid), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Multiplies the cell width to give CellHeight; for example, 216.67 * 0.75 gives about
        /// 162.5.
        /// </summary>
        public static readonly DependencyProperty CellHeightRatioProperty = DependencyProperty.Register(nameof(CellHeightRatio), typeof(float), typeof(SquareGrid), new FrameworkPropertyMetadata(1.0f));

        /// <summary>
        /// When true, CellHeight is NaN, which WPF treats as automatic height, and drawing grid
        /// lines throws.
        /// </summary>
        public static readonly DependencyProperty AutoCellHeightProperty = DependencyProperty.Register(nameof(AutoCellHeight), typeof(bool), typeof(SquareGrid), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Direct routing: only handlers attached to this grid receive the event.
        /// </summary>
        public static readonly RoutedEvent ColumnCountChangedEvent = EventManager.RegisterRoutedEvent("ColumnCountChanged", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(SquareGrid));
                

        public int MinCellSize
        {
            get => (int) GetValue(MinCellSizeProperty);
            set => SetValue(MinCellSizeProperty, value);
        }

        public bool ShowGridLines
        {
            get => (bool) GetValue(ShowGridLinesProperty);
            set => SetValue(ShowGridLinesProperty, value);
        }

        public float CellHeightRatio
        {
            get => (float) GetValue(CellHeightRatioProperty);
            set => SetValue(CellHeightRatioProperty, value);
        }

        public bool AutoCellHeight
        {
            get => (bool) GetValue(AutoCellHeightProperty);
            set => SetValue(AutoCellHeightProperty, value);
        }

        public event RoutedEventHandler ColumnCountChanged
        {
            add => AddHandler(ColumnCountChangedEvent, value);
            remove => RemoveHandler(ColumnCountChangedEvent, value);
        }

        public event PropertyChangedEventHandler PropertyChanged;


        /// <summary>
        /// This value is used until the first size change.
        /// </summary>
        private double _cellSize = 250;

        public double CellSize
        {
            get => _cellSize;
            protected set
            {
                _cellSize = value;
                RaiseNotifyPropertyChanged();
                RaiseNotifyPropertyChanged(nameof(CellWidth));
                RaiseNotifyPropertyChanged(nameof(CellHeight));
            }
        }

        public double CellWidth => _cellSize;

        /// <summary>
        /// Change notification for CellHeight is raised only from the CellSize setter, so changing
        /// AutoCellHeight or CellHeightRatio alone notifies nothing until the next resize.
        /// </summary>
        public double CellHeight => AutoCellHeight ? double.NaN : _cellSize * CellHeightRatio;
        
        private int _columnCount;

        public int ColumnCount
        {
            get => _columnCount;
            protected set
            {
                // PropertyChanged is raised on every set, while the routed event is raised only
                // when the count actually differs.
                var hasChanged = _columnCount != value;

                _columnCount = value;
                RaiseNotifyPropertyChanged();

                if (hasChanged)
                {
                    RaiseColumnCountChanged();
                }
            }
        }

        private GridLinesRenderer _gridLinesRenderer;

        public SquareGrid()
        {
            InitializeComponent();
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            var width = sizeInfo.NewSize.Width;
            
            // Example: 650 wide with MinCellSize 200 gives 3 columns of 216.67. Below MinCellSize
            // the count is 0, a cell takes the whole width, and the grid-line renderer then draws
            // nothing.
            ColumnCount = (int) Math.Floor(ActualWidth / MinCellSize);
            CellSize = ColumnCount > 0 ? width / ColumnCount : width;

            base.OnRenderSizeChanged(sizeInfo);
        }

        protected void RaiseColumnCountChanged()
        {
            RaiseEvent(new RoutedEventArgs(ColumnCountChangedEvent));
        }

        protected void RaiseNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            var size = base.ArrangeOverride(arrangeSize);

            // The renderer is added or removed according to ShowGridLines on each arrange pass.
            // The property has no layout flags, so a toggle takes effect only when some other
            // change causes an arrange.
            var gridLinesRenderer = EnsureGridLinesRenderer();
            
            if (gridLinesRenderer == null)
            {
                return size;
            }

            gridLinesRenderer.UpdateRenderBounds(arrangeSize);

            return size;
        }

        protected override Visual GetVisualChild(int index)
        {
            // The renderer sits at the index just past the item children, so it is the last visual
            // child and is drawn above the items.
            if (index == base.VisualChildrenCount)
            {
                if (_gridLinesRenderer == null)
                {
                    throw new ArgumentOutOfRangeException(nameof(index));
                }

                return _gridLinesRenderer;
            }

            return base.GetVisualChild(index);
        }

        /// <summary>
        /// Must agree with GetVisualChild, which treats the extra index as the renderer.
        /// </summary>
        protected override int VisualChildrenCount => base.VisualChildrenCount + (_gridLinesRenderer == null ? 0 : 1);

        private GridLinesRenderer EnsureGridLinesRenderer()
        {
            if (ShowGridLines && _gridLinesRenderer == null)
            {
                _gridLinesRenderer = new GridLinesRenderer();
                // AddVisualChild makes the grid the renderer's parent, which is how
                // UpdateRenderBounds finds the grid through VisualTreeHelper.GetParent.
                AddVisualChild(_gridLinesRenderer);
            }
            else if (!ShowGridLines && _gridLinesRenderer != null)
            {
                RemoveVisualChild(_gridLinesRenderer);
                _gridLinesRenderer = null;
            }

            return _gridLinesRenderer;
        }

        internal class GridLinesRenderer : DrawingVisual
        {
            private readonly Pen _gridLinesPen;

            public GridLinesRenderer() : this(Brushes.LightGray, 1.0)
            {
            }

            public GridLinesRenderer(Brush gridBrush, double gridThickness)
            {
                _gridLinesPen = new Pen(gridBrush, gridThickness);
                // A frozen pen cannot be modified, so WPF does not have to track changes to it.
                _gridLinesPen.Freeze();
            }

            internal void UpdateRenderBounds(Size boundsSize)
            {
                // RenderOpen replaces the previous drawing. Returning early inside the using
                // block, for example with zero columns, leaves the visual empty, so old lines are
                // removed.
                using (var drawingContext = RenderOpen())
                {
                    if (!(VisualTreeHelper.GetParent(this) is SquareGrid grid))
                    {
                        return;
                    }

                    var itemCount = grid.Items.Count;
                    var columnCount = grid.ColumnCount;
                    // Dividing as a double avoids a DivideByZeroException when columnCount is 0;
                    // the values computed here are then unused because of the return below.
                    var rowCount = (int)Math.Ceiling((double)itemCount / columnCount);
                    var cellSize = grid.CellSize;
                    // This uses CellHeightRatio directly rather than CellHeight, which would be
                    // NaN under AutoCellHeight.
                    var cellHeight = cellSize * grid.CellHeightRatio;

                    var gridWidth = columnCount * cellSize;
                    var gridHeight = rowCount * cellHeight;
                    
                    if (columnCount == 0)
                    {
                        return;
                    }

                    if (grid.AutoCellHeight)
                    {
                        throw new InvalidOperationException("Unable to draw grid lines, when AutoCellHeight is enabled.");
                    }

                    var additionalItemsInLastRow = itemCount % columnCount;

                    for (var i = 0; i < columnCount + 1; i++)
                    {
                        var gridHeightLocal = gridHeight;

                        // Rounding puts each line on a whole unit.
                        var lineXValue = Math.Round(i * cellSize);

                        if (additionalItemsInLastRow > 0 && i > additionalItemsInLastRow)
                        {
                            gridHeightLocal -= cellHeight;
                        }

                        DrawGridLine(drawingContext, lineXValue, 0, lineXValue, gridHeightLocal);
                    }

                    for (var i = 0; i < rowCount + 1; i++)
                    {
                        var gridWidthLocal = gridWidth;

                        var lineYValue = Math.Round(i * cellHeight);

                        if (additionalItemsInLastRow > 0 && i == rowCount)
                        {
                            gridWidthLocal -= (columnCount - additionalItemsInLastRow) * cellSize;
                        }

                        DrawGridLine(drawingContext, 0, lineYValue, gridWidthLocal, lineYValue);
                    }
                }
            }

            private void DrawGridLine(DrawingContext drawingContext,
                double startX, double startY,
                double endX, double endY)
            {
                drawingContext.DrawLine(_gridLinesPen, new Point(startX, startY), new Point(endX, endY));
            }
        }
    }
}
