using System;
using System.Reactive;
using System.Reactive.Linq;

namespace Pritelio.Mimelix.Views
{
	public static class ObservableExtensions
	{
		public static IObservable<Unit> ToOfUnit<T>( this IObservable<T> source )
		{
			return source.Select( _ => Unit.Default );
		}

		public static IObservable<Tuple<T1, T2>> CombineLatest<T1, T2>( this IObservable<T1> first, IObservable<T2> second )
		{
			return first.CombineLatest( second, Tuple.Create );
		}

		/// <summary>
		/// Extends a combined pair with a third stream, so that each value holds Item1 to Item3.
		/// </summary>
		public static IObservable<Tuple<T1, T2, T3>> CombineLatest<T1, T2, T3>( this IObservable<Tuple<T1, T2>> pairs, IObservable<T3> third )
		{
			return pairs.CombineLatest( third, ( pair, value ) => Tuple.Create( pair.Item1, pair.Item2, value ) );
		}
	}
}
