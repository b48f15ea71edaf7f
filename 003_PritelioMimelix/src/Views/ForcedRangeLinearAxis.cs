/*
 * A chart LinearAxis whose lower and upper bounds can be pinned through two nullable dependency
 * properties. Both the property-changed callbacks and the CLR setters copy the value into the
 * inherited ProtectedMinimum and ProtectedMaximum.
 */
using System;
using System.Windows;
using System.Windows.Controls.DataVisualization;
using System.Windows.Controls.DataVisualization.Charting;

namespace Pritelio.Mimelix.Views
{
	public class ForcedRangeLinearAxis : LinearAxis
	{
		/// <summary>
		/// The callback lets values set by binding or style, which bypass the CLR setter, still
		/// reach ProtectedMinimum.
		/// </summary>
		public static readonly DependencyProperty ForcedMinimumProperty =
			DependencyProperty.Register( "ForcedMinimum", typeof( double? ), typeof( ForcedRangeLinearAxis ),
				new PropertyMetadata( null, ( d, e ) => ( ( ForcedRangeLinearAxis )d ).ProtectedMinimum = ( double? )e.NewValue ) );

		public static readonly DependencyProperty ForcedMaximumProperty =
			DependencyProperty.Register( "ForcedMaximum", typeof( double? ), typeof( ForcedRangeLinearAxis ),
				new PropertyMetadata( null, ( d, e ) => ( ( ForcedRangeLinearAxis )d ).ProtectedMaximum = ( double? )e.NewValue ) );

		public double? ForcedMaximum
		{
			get
			{
				return ( double? )GetValue( ForcedMaximumProperty );
			}
			set
			{
				SetValue( ForcedMaximumProperty, value );
				ProtectedMaximum = value;
			}
		}

		public double? ForcedMinimum
		{
			get
			{
				return ( double? )GetValue( ForcedMinimumProperty );
			}
			set
			{
				SetValue( ForcedMinimumProperty, value );
				ProtectedMinimum = value;
			}
		}

		/// <summary>
		/// The data range is returned as given instead of going through the base class's override.
		/// </summary>
		protected override Range<IComparable> OverrideDataRange( Range<IComparable> range )
		{
			return range;
		}
	}
}
