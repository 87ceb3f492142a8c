/*
 * Shows a type foundry's name, detail text and thumbnail in a clickable cell, and picks readable
 * text colours for its background. Setting BackgroundColor triggers
 * BackgroundColor_PropertyChanged, which measures the colour's brightness and sets ForegroundColor
 * and DetailForegroundColor. Those two are plain field-backed properties that raise
 * PropertyChanged, so bindings in the XAML pick up the new colours.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using Belvodex.Commons.Drawing;

namespace Solrelio.UI.Components.Controls.Buttons
{
    /// <summary>
    /// Interaction logic for TypefoundryCellButton.xaml
    /// </summary>
    public partial class TypeFoundryCellButton : INotifyPropertyChanged
    {
        public static readonly DependencyProperty FoundryNameProperty = DependencyProperty.Register( "FoundryName", typeof(String), typeof(TypeFoundryCellButton), new FrameworkPropertyMetadata( "Type Foundry" ) );
        public static readonly DependencyProperty DetailTextProperty = DependencyProperty.Register( "DetailText", typeof(String), typeof(TypeFoundryCellButton), new FrameworkPropertyMetadata( "No details." ) );
        public static readonly DependencyProperty ThumbnailAssetUriProperty = DependencyProperty.Register( "ThumbnailAssetUri", typeof(String), typeof(TypeFoundryCellButton), new FrameworkPropertyMetadata( null ) );
        /// <summary>
        /// The change callback runs only when BackgroundColor actually changes. While it stays at
        /// the Transparent default, the callback never runs and both foreground colours keep their
        /// unset field values.
        /// </summary>
        public static readonly DependencyProperty BackgroundColorProperty = DependencyProperty.Register( "BackgroundColor", typeof(Color), typeof(TypeFoundryCellButton), new FrameworkPropertyMetadata( Colors.Transparent, BackgroundColor_PropertyChanged ) );

        /// <summary>
        /// Backing fields for the two derived colours. They are not dependency properties, so
        /// change notification comes from PropertyChanged instead.
        /// </summary>
        private Color _foregroundColor;
        private Color _detailForegroundColor;

        public event PropertyChangedEventHandler PropertyChanged;

        private static void BackgroundColor_PropertyChanged( DependencyObject dependencyObject, DependencyPropertyChangedEventArgs eventArgs )
        {
            if ( dependencyObject is TypeFoundryCellButton typeFoundryCellButton )
            {
                // GetBrightness comes from Belvodex.Commons.Drawing. A value above 0.5 counts as a
                // light background and gets dark text; anything else, including exactly 0.5, gets
                // light text.
                float brightness = typeFoundryCellButton.BackgroundColor.GetBrightness();

                typeFoundryCellButton.ForegroundColor = brightness > 0.5 ? Colors.Black : Colors.White;
                typeFoundryCellButton.DetailForegroundColor = brightness > 0.5 ? Colors.DarkSlateGray : Colors.LightGray;
            }
        }

        public String FoundryName
        {
            get => GetValue( FoundryNameProperty ) as String;
            set => SetValue( FoundryNameProperty, value );
        }

        public String DetailText
        {
            get => GetValue( DetailTextProperty ) as String;
            set => SetValue( DetailTextProperty, value );
        }

        public String ThumbnailAssetUri
        {
            get => GetValue( ThumbnailAssetUriProperty ) as String;
            set => SetValue( ThumbnailAssetUriProperty, value );
        }

        public Color BackgroundColor
        {
            get => (Color) GetValue( BackgroundColorProperty );
            set => SetValue( BackgroundColorProperty, value );
        }

        public Color ForegroundColor
        {
            get => _foregroundColor;
            set
            {
                _foregroundColor = value;
                // PropertyChanged is raised on every set, even when the colour has not changed.
                PropertyChanged?.Invoke( this, new System.ComponentModel.PropertyChangedEventArgs( "ForegroundColor" ) );
            }
        }

        public Color DetailForegroundColor
        {
            get => _detailForegroundColor;
            set
            {
                _detailForegroundColor = value;
                PropertyChanged?.Invoke( this, new System.ComponentModel.PropertyChangedEventArgs( "DetailForegroundColor" ) );
            }
        }

        public TypeFoundryCellButton()
        {
            InitializeComponent();
        }
    }
}
