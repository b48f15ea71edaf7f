using System;
using System.Windows;
using System.Windows.Media;

namespace Pritelio.Mimelix.Views
{
	/// <summary>
	/// This class is needed because <see cref="System.Windows.Media.DrawingVisual"/> is sealed
	/// but we need to inherit from a UIElement type in order to be added to a <see cref="System.Windows.Controls.Canvas"/>.
	/// </summary>
	public abstract class DrawingFrameworkElement : FrameworkElement
	{
		private DrawingVisual drawing;

		protected sealed override int VisualChildrenCount
		{
			get
			{
				if( drawing != null )
				{
					return 1;
				}
				return 0;
			}
		}

		protected abstract void Draw( DrawingContext dc );

		protected void Redraw()
		{
			if( drawing != null )
			{
				RemoveLogicalChild( drawing );
				RemoveVisualChild( drawing );
			}
			drawing = new DrawingVisual();
			using( var dc = drawing.RenderOpen() )
			{
				Draw( dc );
			}
			AddVisualChild( drawing );
			AddLogicalChild( drawing );
		}

		protected override Visual GetVisualChild( int index )
		{
			if( index != 0 || drawing == null )
			{
				throw new ArgumentOutOfRangeException( "index" );
			}
			return drawing;
		}
	}
}
