using System.ComponentModel;

namespace Evritra.Messaging.Desktop.Ui.Utilities.Mvvm
{
    /// <summary>Base of the view models: tells the bound view that a property changed.</summary>
    public class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
