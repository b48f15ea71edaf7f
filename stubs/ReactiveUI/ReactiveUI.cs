/*
 * Stand-in for the members of the old ReactiveUI library that the view models call: property
 * change observables, a command that is an observable of its executions, and a collection that
 * reports its count. Written from the callers; the served ReactiveUI versions have another API.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Linq;

namespace ReactiveUI
{
    public class ReactiveObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        internal void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public interface IObservedChange<out TSender, out TValue>
    {
        TSender Sender { get; }
        string PropertyName { get; }
        TValue Value { get; }
    }

    internal sealed class ObservedChange<TSender, TValue> : IObservedChange<TSender, TValue>
    {
        public ObservedChange(TSender sender, string propertyName, TValue value)
        {
            Sender = sender;
            PropertyName = propertyName;
            Value = value;
        }

        public TSender Sender { get; }
        public string PropertyName { get; }
        public TValue Value { get; }
    }

    public static class ReactiveObjectExtensions
    {
        public static TRet RaiseAndSetIfChanged<TObj, TRet>(this TObj This, Expression<Func<TObj, TRet>> property, ref TRet backingField, TRet newValue)
            where TObj : ReactiveObject
        {
            if (!Equals(backingField, newValue))
            {
                backingField = newValue;
                This.RaisePropertyChanged(property);
            }
            return newValue;
        }

        public static void RaisePropertyChanged<TObj, TRet>(this TObj This, Expression<Func<TObj, TRet>> property)
            where TObj : ReactiveObject
        {
            This.RaisePropertyChanged(NameOf(property));
        }

        public static IObservable<IObservedChange<TSender, TValue>> ObservableForProperty<TSender, TValue>(this TSender This, Expression<Func<TSender, TValue>> property, bool beforeChange = false)
            where TSender : INotifyPropertyChanged
        {
            var name = NameOf(property);
            var getter = property.Compile();
            return This.PropertyChanges(name).Select(_ => (IObservedChange<TSender, TValue>)new ObservedChange<TSender, TValue>(This, name, getter(This)));
        }

        internal static IObservable<EventPattern<PropertyChangedEventArgs>> PropertyChanges(this INotifyPropertyChanged source, string name)
        {
            return Observable.FromEventPattern<PropertyChangedEventHandler, PropertyChangedEventArgs>(h => source.PropertyChanged += h, h => source.PropertyChanged -= h)
                .Where(e => e.EventArgs.PropertyName == name);
        }

        /// <summary>The current value of the property, then each change, passed through the selector.</summary>
        public static IObservable<TRet> WhenAny<TSender, TValue, TRet>(this TSender This, Expression<Func<TSender, TValue>> property, Func<IObservedChange<TSender, TValue>, TRet> selector)
            where TSender : INotifyPropertyChanged
        {
            return Observable.Defer(() => Observable.Return((IObservedChange<TSender, TValue>)new ObservedChange<TSender, TValue>(This, NameOf(property), property.Compile()(This))))
                .Concat(This.ObservableForProperty(property))
                .Select(selector);
        }

        internal static string NameOf(LambdaExpression property)
        {
            return ((MemberExpression)property.Body).Member.Name;
        }
    }

    public static class Observable2
    {
        public static IObservable<TRet> FromPropertyChangedPattern<TObj, TRet>(this TObj source, Expression<Func<TObj, TRet>> property)
            where TObj : INotifyPropertyChanged
        {
            return source.ObservableForProperty(property).Select(change => change.Value);
        }
    }

    public class ReactiveCollection<T> : ObservableCollection<T>
    {
        public IObservable<int> CollectionCountChanged
        {
            get { return this.PropertyChanges("Count").Select(_ => Count); }
        }
    }
}

namespace ReactiveUI.Xaml
{
    using System.Reactive.Subjects;
    using System.Windows.Input;

    /// <summary>
    /// A command that can run while the last value of its can-execute observable is true (always,
    /// without one); each run is pushed to its subscribers with the command parameter.
    /// </summary>
    public class ReactiveCommand : ICommand, IObservable<object>
    {
        private readonly Subject<object> executed = new Subject<object>();
        private readonly Func<object, bool> canExecuteFunc;
        private bool canExecute;

        public ReactiveCommand(IObservable<bool> canExecute = null)
        {
            this.canExecute = canExecute == null;
            canExecute?.Subscribe(can =>
            {
                this.canExecute = can;
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            });
        }

        private ReactiveCommand(Func<object, bool> canExecute) : this()
        {
            canExecuteFunc = canExecute;
        }

        public static ReactiveCommand Create(Func<object, bool> canExecute, Action<object> executed)
        {
            var command = new ReactiveCommand(canExecute);
            command.Subscribe(executed);
            return command;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return canExecuteFunc?.Invoke(parameter) ?? canExecute;
        }

        public void Execute(object parameter)
        {
            executed.OnNext(parameter);
        }

        public IDisposable Subscribe(IObserver<object> observer)
        {
            return executed.Subscribe(observer);
        }
    }
}
