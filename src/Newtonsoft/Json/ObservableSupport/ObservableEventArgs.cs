/*
 * Three empty EventArgs subclasses that carry no data beyond the base EventArgs.
 */
using System;

namespace Newtonsoft.Json.ObservableSupport
{
    public class AddingNewEventArgs : EventArgs
    {
    }

    public class NotifyCollectionChangedEventArgs : EventArgs
    {
    }

    public class PropertyChangingEventArgs : EventArgs
    {
    }
}
