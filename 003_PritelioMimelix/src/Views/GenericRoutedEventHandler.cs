/*
 * Typed routed event handler receiving a GenericRoutedEventArgs of T.
 */
using System.Windows;

namespace Pritelio.Mimelix.Views
{
    public delegate void GenericRoutedEventHandler<T>(object sender, GenericRoutedEventArgs<T> e);
}
