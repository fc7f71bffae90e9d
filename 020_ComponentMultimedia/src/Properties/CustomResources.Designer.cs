namespace Component.Multimedia.Properties
{
    using System;
    
    public class CustomResources : Resources, System.ComponentModel.INotifyPropertyChanged
    {
		private System.ComponentModel.PropertyChangedEventHandler propertyChangedHandler;

        public Resources LocalizedStrings
        {
            get { return _strings; }
            set { OnPropertyChanged("LocalizedStrings"); }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                System.ComponentModel.PropertyChangedEventHandler handler = propertyChangedHandler;
                System.ComponentModel.PropertyChangedEventHandler handler2;
                do
                {
                    handler2 = handler;
                    System.ComponentModel.PropertyChangedEventHandler handler3 = (System.ComponentModel.PropertyChangedEventHandler)System.Delegate.Combine(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange<System.ComponentModel.PropertyChangedEventHandler>(ref propertyChangedHandler, handler3, handler2);
                }
                while (handler != handler2);
            }
            remove
            {
                System.ComponentModel.PropertyChangedEventHandler handler = propertyChangedHandler;
                System.ComponentModel.PropertyChangedEventHandler handler2;
                do
                {
                    handler2 = handler;
                    System.ComponentModel.PropertyChangedEventHandler handler3 = (System.ComponentModel.PropertyChangedEventHandler)System.Delegate.Remove(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange<System.ComponentModel.PropertyChangedEventHandler>(ref propertyChangedHandler, handler3, handler2);
                }
                while (handler != handler2);
            }
        }

        void OnPropertyChanged(string propertyName)
        {
            if (propertyChangedHandler != null)
            {
                propertyChangedHandler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        static Resources _strings = new Resources();

    }
}
