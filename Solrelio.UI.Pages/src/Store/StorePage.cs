using System;
using System.Windows;
using System.Windows.Data;
using Belvodex.Commons.Data.Converters;

namespace Solrelio.UI.Pages.Store
{
	/// <summary>
	/// Class which converts booolean to <see cref="HorizontalAlignment"/>, (default is that true is Left, false is Right)
	/// </summary>
	public sealed class BooleanToHorizontalAlignmentConverter: BooleanConverter<HorizontalAlignment>
	{
		/// <summary>
		/// Shared static instances for use from XAML; Instance maps true to Left.
		/// </summary>
		public static BooleanToHorizontalAlignmentConverter Instance = new BooleanToHorizontalAlignmentConverter();
		/// <summary>
		/// Swapped mapping: true gives Right and false gives Left.
		/// </summary>
		public static BooleanToHorizontalAlignmentConverter InvertedInstance = new BooleanToHorizontalAlignmentConverter(HorizontalAlignment.Right, HorizontalAlignment.Left);

		public BooleanToHorizontalAlignmentConverter()
			: this(HorizontalAlignment.Left, HorizontalAlignment.Right)
		{}

		public BooleanToHorizontalAlignmentConverter(HorizontalAlignment trueValue, HorizontalAlignment falseValue)
			: base(trueValue, falseValue)
		{
		}
	}

	/// <summary>
	/// Class which converts booolean to <see cref="FlowDirection"/>. (default is that true is LTR, false is RTL)
	/// </summary>
	public sealed class BooleanToFlowDirectionConverter: BooleanConverter<FlowDirection>
	{
		/// <summary>
		/// Instance maps true to LeftToRight and false to RightToLeft.
		/// </summary>
		public static BooleanToFlowDirectionConverter Instance = new BooleanToFlowDirectionConverter();
		public static BooleanToFlowDirectionConverter InvertedInstance = new BooleanToFlowDirectionConverter(FlowDirection.RightToLeft, FlowDirection.LeftToRight);

		public BooleanToFlowDirectionConverter()
			: this(FlowDirection.LeftToRight, FlowDirection.RightToLeft)
		{
		}

		public BooleanToFlowDirectionConverter(FlowDirection trueValue, FlowDirection falseValue)
			: base(trueValue, falseValue)
		{
		}
	}

	/// <summary>
	/// Converts boolean value (true) to thickness to be used as border thickness if true,
	/// returns empty thickness if false.
	/// </summary>
	public sealed class RtlBooleanToBrushThicknessConverter: IValueConverter
	{
		/// <summary>
		/// Stateless, so one shared instance serves every binding.
		/// </summary>
		public static RtlBooleanToBrushThicknessConverter Instance = new RtlBooleanToBrushThicknessConverter();

		public object Convert(object value, Type targetType,
							  object parameter, System.Globalization.CultureInfo culture)
		{
			// Only a boxed true gives a one-unit right border; false, null or any non-bool value
			// gives a zero thickness.
			if(value is bool && (bool)value == true)
			{
				return new Thickness(0, 0, 1, 0);
			}

			return default(Thickness);
		}

		public object ConvertBack(object value, Type targetType,
								  object parameter, System.Globalization.CultureInfo culture)
		{
			// One-way only; a TwoWay binding would throw here.
			throw new NotImplementedException("Not supported.");
		}
	}
}
