namespace System
{
    /// <summary>
    /// //两个自定义类 实现了通知属性值改变后的事件
    /// </summary>
    public class UPropertyChangedEventArgs : EventArgs
    {
        ///<summary>
        /// Creates new UPropertyChangedEventArgs instance.
        ///</summary>
        ///<param name="propertyName">Name of the property.</param>
        public UPropertyChangedEventArgs(string propertyName)
        {
            PropertyName = propertyName;
        }
        ///<summary>
        /// Gets the name of the property.
        ///</summary>
        public string PropertyName
        {
            get;
            // Only the constructor sets this, so the name cannot change after the event is raised.
            private set;
        }
    }
    /// <summary>
    /// //两个自定义类 实现了通知属性值改变之前的事件
    /// </summary>
    public class UPropertyChangingEventArgs : EventArgs
    {
        ///<summary>
        /// Creates new UPropertyChangingEventArgs instance.
        ///</summary>
        ///<param name="propertyName">Name of the property.</param>
        public UPropertyChangingEventArgs(string propertyName)
        {
            PropertyName = propertyName;
        }
        ///<summary>
        /// Gets the name of the property.
        ///</summary>
        public string PropertyName
        {
            get;
            // Fixed at construction, like the changed event's name, and stored as passed with no
            // check for null or empty.
            private set;
        }
    }
}
