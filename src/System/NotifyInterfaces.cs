/*
 * Declare interfaces exposing PropertyChanged and PropertyChanging events through the generic
 * EventHandler, each with its own argument type.
 */
namespace System
{
    public interface IUNotifyPropertyChanged
    {
        event EventHandler<UPropertyChangedEventArgs> PropertyChanged;
    }

    public interface IUNotifyPropertyChanging
    {
        event EventHandler<UPropertyChangingEventArgs> PropertyChanging;
    }
}
