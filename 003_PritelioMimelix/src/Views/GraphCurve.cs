/*
 * GraphLine is the base for curve view models, exposing a colour and a point data source.
 * GraphCurve keeps a list of points together with its colour and series title. It supports
 * collection-initializer syntax through Add and IEnumerable<Point>. It converts the list into a
 * DynamicDataDisplay data source each time DataSource is read.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay.DataSources;

namespace Pritelio.Mimelix.Views
{
	public abstract class GraphLine : ICurveViewModel
	{
		public abstract Color Color { get; }
		public abstract IPointDataSource DataSource { get; }
	}

	public class GraphCurve : GraphLine, IEnumerable<Point>
	{
		private readonly Color color;
		private readonly string seriesName;
		/// <summary>
		/// The list is not readonly because Scale replaces it with a new one.
		/// </summary>
		private List<Point> dataPoints = new List<Point>();

		public GraphCurve( Color color, string name )
		{
			seriesName = name;
			this.color = color;
			// New curves default to a line thickness of 2.
			LineThickness = 2;
		}

		public int LineThickness
		{
			get;
			set;
		}

		public int Count
		{
			get
			{
				return dataPoints.Count;
			}
		}

		public Point this[ int index ] 
		{
			get
			{
				return dataPoints[index];
			}
		}

		public override Color Color
		{
			get
			{
				return color;
			}
		}

		public string SeriesTitle
		{
			get
			{
				return seriesName;
			}
		}

		public override IPointDataSource DataSource
		{
			get
			{ 
				// A data source is produced from the current list on every read, so callers should
				// re-read it after Scale.
				return dataPoints.AsDataSource();
			}
		}

		public IEnumerator<Point> GetEnumerator()
		{
			return dataPoints.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return dataPoints.GetEnumerator();
		}

		public void Add( Point point )
		{
			dataPoints.Add( point );
		}

		public void Insert( int index, Point point )
		{
			dataPoints.Insert( index, point );
		}

		public void AddRange( IEnumerable<Point> points )
		{
			dataPoints.AddRange( points );
		}

		/// <summary>
		/// Rescales Y to a percentage of max and keeps X unchanged. With max 50, a point (3, 20)
		/// becomes (3, 40). A max of 0 produces infinities or NaN rather than an exception.
		/// </summary>
		public void Scale( double max )
		{
			dataPoints = dataPoints.Select( p => new Point( p.X, ( p.Y / max ) * 100 ) ).ToList();
		}
	}
}
