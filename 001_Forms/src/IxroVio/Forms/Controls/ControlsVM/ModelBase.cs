using System.ComponentModel;

namespace IxroVio.Forms.Controls.ControlsVM
{
    /// <summary>
    /// The base of the view models: tells the bound view that a property changed
    /// </summary>
    public class ModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
